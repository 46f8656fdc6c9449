/*
 * Plays each game through the host's commands and checks the clips, pictures, scales and alphas
 * that result. It covers the Lishnee cards, both chain games, Pari, the help button's ten-second
 * refusal and the home button. Answer works out the right card from the script's cfg and the
 * pictures shown, so the tests hold for whichever task was drawn. A test starts its scene by a
 * menu click or by Engine.Load, then moves time on with waits.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GamesTests : Session {

	static string[] Cards(string name, int count) {
		return Enumerable.Range(1, count).Select(i => name + i).ToArray();
	}

	/// <summary>
	/// The first clip named in the text, or empty when there is none.
	/// </summary>
	static string Clip(string log) {
		return Regex.Match(log, "CLIP NAME:(\\S+)").Groups[1].Value;
	}

	// The card that holds the right answer, found from what the cards show and the game's data.
	static string Answer() {
		JSONObject cfg = Get<MySceneScript>(Engine.scene).cfg;
		// Only the chain games read all six fields. gap is the index, 0 to 5, of the field whose
		// picture is vopros, and -1 elsewhere.
		Transform[] fields = Engine.scene.StartsWith("Cepochki") ? Cards("field", 6).Select(Picture).ToArray() : null;
		int gap = fields == null ? -1 : Array.FindIndex(fields, f => Name(f) == "vopros");
		switch (Engine.scene) {
		case "Lishnee":
			// Pictures of every entry with flag 0 across all tasks; the odd card is the one whose
			// field shows one of them.
			var odd = cfg["tasks"].list.SelectMany(t => t.list).Where(e => e["flag"].i == 0).SelectMany(e => e["list"].list).Select(p => p.str);
			return "card" + Enumerable.Range(1, 4).First(i => odd.Contains(Name(Picture("field" + i))));
		case "Cepochki":
			// The gap's triple shows its picture; the other triple shows its size.
			Transform same = fields[gap / 3 * 3 + (gap + 1) % 3], size = fields[(gap + 3) % 6];
			return Cards("afield", 3).First(a => Name(Picture(a)) == Name(same) && Picture(a).localScale.x == size.localScale.x);
		// For each of the 36 position pairs (k/6, k%6), scheme values are equal exactly when names
		// are, with the candidate at the gap. For example, scheme 1,1,2,1,1,2 needs positions 0,
		// 1, 3 and 4 to share one name and 2 and 5 another.
		case "Cepochki1":
			// The picture that makes the six cards follow one of the schemes.
			return Cards("afield", 3).First(a => cfg["schemes"].list.Any(s => Enumerable.Range(0, 36).All(k =>
				(s[k / 6].i == s[k % 6].i) == ((k / 6 == gap ? Name(Picture(a)) : Name(fields[k / 6])) == (k % 6 == gap ? Name(Picture(a)) : Name(fields[k % 6]))))));
		default:
			string shown = Name(Picture("field1"));
			// The task holding the shown picture; its first entry with a different picture is the
			// half to find.
			string half = cfg["tasks"].list.First(t => t.list.Any(p => p.str == shown)).list.First(p => p.str != shown).str;
			return Cards("afield", 4).First(a => Name(Picture(a)) == half);
		}
	}

	[Fact]
	public void LishneeNamesTheCardsAndPraisesTheOddOne() {
		string start = Do("click lishniy", "wait 3");
		Assert.Contains("CLIP NAME:title", start);
		foreach (string field in Cards("field", 4)) {
			// Each field's picture has a clip named after it without its first two characters.
			Assert.Contains("CLIP NAME:" + Name(Picture(field)).Substring(2), start);
		}
		string odd = Answer();
		string[] wrong = Cards("card", 4).Where(c => c != odd).ToArray();
		string bad = Clip(Do("click " + wrong[0]));
		Assert.StartsWith("bad", bad);
		Assert.NotEqual(bad, Clip(Do("click " + wrong[1])));

		string win = Do("click " + odd, "wait 4");
		Assert.Equal(1, Get<ParticleSystem>("ps").plays);
		Assert.Contains("CLIP NAME:crystal", win);
		Assert.Contains("CLIP NAME:good_" + Regex.Match(win, "Lishnee/good_(\\S+)").Groups[1].Value, win);
		// After the first win the next task is number 1, and after the second it is 0 again.
		Assert.Contains("CreateTask task_num:1", win);
		Assert.Contains("CreateTask task_num:0", Do("click " + Answer(), "wait 4"));
	}

	[Theory]
	[InlineData("Cepochki", "Cepochki1")]
	[InlineData("Cepochki1", "Cepochki")]
	public void ChainGapFilledByTheRightAnswerLeadsToTheOtherChain(string scene, string next) {
		Engine.Load(scene);
		JSONObject cfg = Get<MySceneScript>(scene).cfg;
		string gap = Cards("field", 6).Single(f => Name(Picture(f)) == "vopros");
		Do("wait 0.25");
		Assert.True(Picture(gap).GetComponent<Image>().color.a < 1);
		// Cepochki's five other pictures use two names, Cepochki1's use three.
		Assert.Equal(scene == "Cepochki" ? 2 : 3, Cards("field", 6).Select(f => Name(Picture(f))).Where(n => n != "vopros").Distinct().Count());
		var answers = Cards("afield", 3).Select(Picture);
		// The answers show three pictures, or, in Cepochki only, one picture at three scales.
		Assert.True(answers.Select(Name).Distinct().Count() == 3
			|| scene == "Cepochki" && answers.Select(Name).Distinct().Count() == 1 && answers.Select(a => a.localScale.x).Distinct().Count() == 3);

		string answer = Answer();
		Assert.StartsWith("bad", Clip(Do("click " + Cards("afield", 3).First(a => a != answer))));
		Transform right = Picture(answer);
		string name = Name(right).Substring(2);
		Do("click " + answer, "wait 0.5");
		Assert.Equal(Name(right), Name(Picture(gap)));
		// Cepochki copies the answer's scale into the gap; Cepochki1 shows it at 1.
		Assert.Equal(scene == "Cepochki" ? right.localScale.x : 1, Picture(gap).localScale.x);
		string win = Do("wait 2.5");
		// Cepochki's clip is the size_str entry at the index whose size equals the answer's scale,
		// followed by the picture name.
		Assert.Contains(scene == "Cepochki1" ? "Cepochki1/good_" + name
			: "Cepochki/" + cfg["size_str"][cfg["size"].list.FindIndex(s => s.f == right.localScale.x)].str + "_" + name, win);
		string after = Do("wait 2");
		// If the scene asks for Cepochki2 instead, which the host never registers, LoadLevel only
		// logs that line and the scene stays.
		Assert.True(Engine.scene == next || after.Contains("'Cepochki2' couldn't be loaded"));
	}

	[Fact]
	public void PariCopiesTheOtherHalfIntoTheGapThenGivesAnotherPair() {
		Do("click pari", "wait 1");
		JSONObject cfg = Get<MySceneScript>("Pari").cfg;
		string first = Name(Picture("field1"));
		string answer = Answer();
		Assert.StartsWith("bad", Clip(Do("click " + Cards("afield", 4).First(a => a != answer))));
		string half = Name(Picture(answer));

		string win = Do("click " + answer, "wait 1.5");
		Assert.Equal(half, Name(Picture("field2")));
		Assert.Contains("Pari/good_" + half.Substring(2), win);
		Do("wait 2");
		// Two seconds on, field2 has no child transforms, and field1 shows a picture not in the
		// first picture's task.
		Assert.Empty(GameObject.Find("field2").transform.Cast<Transform>());
		Assert.DoesNotContain(cfg["tasks"].list.First(t => t.list.Any(p => p.str == first)).list, p => p.str == Name(Picture("field1")));
		Assert.NotNull(Answer());
	}

	[Theory]
	[InlineData("Lishnee")]
	[InlineData("Cepochki")]
	[InlineData("Cepochki1")]
	[InlineData("Pari")]
	public void HelpIsRefusedForTenSecondsThenShowsTheAnswer(string scene) {
		Engine.Load(scene);
		string answer = Answer();
		// In Cepochki help enlarges the answer. Elsewhere it raises the alpha of the helper with
		// the answer's last digit, as helper2 for afield2.
		Func<bool> shown = () => scene == "Cepochki" ? GameObject.Find(answer).transform.localScale.x > 1
			: Get<Image>("helper" + answer.Last()).color.a > 0;
		// At about 9.3 seconds no vot_otvet or net_otveta clip plays yet. net_otveta comes within
		// the next two seconds, and after that help plays vot_otvet and shows the answer.
		string early = Do("wait 9", "click help", "wait 0.3");
		Assert.DoesNotContain("vot_otvet", early);
		Assert.DoesNotContain("net_otveta", early);
		Assert.False(shown());
		Assert.Contains("CLIP NAME:net_otveta", Do("wait 2"));
		Assert.Contains("CLIP NAME:vot_otvet", Do("click help", "wait 0.3"));
		Assert.True(shown());
		Do("wait 2", "click " + answer);
		Assert.DoesNotContain("vot_otvet", Do("click help"));
	}

	[Theory]
	[InlineData("Lishnee")]
	[InlineData("Pari")]
	public void HelpIsRefusedAgainWhenTheNextTaskStarts(string scene) {
		Engine.Load(scene);
		Do("wait 1", "click " + Answer(), "wait 4");
		// Six seconds after the win's four, help is still refused, with no clip, and its image
		// stays at alpha 0.
		string again = Do("wait 6", "click help", "wait 0.3");
		Assert.DoesNotContain("vot_otvet", again);
		Assert.DoesNotContain("net_otveta", again);
		Assert.Equal(0, Get<Image>("help").color.a);
	}

	[Theory]
	[InlineData("Lishnee")]
	[InlineData("Cepochki")]
	[InlineData("Cepochki1")]
	[InlineData("Pari")]
	public void HomeGoesBackToTheMenu(string scene) {
		Engine.Load(scene);
		// The scene is Menu straight after the click, with no wait.
		Do("click home");
		Assert.Equal("Menu", Engine.scene);
	}
}
