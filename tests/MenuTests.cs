/*
 * Drives the player through Session commands and checks the logged ad calls: banners on the first
 * run, and exactly one interstitial after a round trip through a game. It also checks that each
 * menu button loads its scene and that the logo opens a URL.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// Needs the config server of the README on 127.0.0.1:8765.
public class MenuTests : Session {
	[Fact]
	public void FirstStartShowsTheBannersAndTheSecondTheInterstitial() {
		// Resetting the stored counter gives a known start; the last assertion expects it back at
		// 0.
		PlayerPrefs.SetInt("adCounter", 0);
		string first = Do("wait 0.1");
		string second = Do("click pari", "click home", "wait 0.1");
		Engine.Quit();

		Assert.Contains("AdMob banner shown: admob-banner-served", first);
		Assert.Contains("Show appodeal banner", first);
		Assert.DoesNotContain("interstitial shown", first);
		Assert.DoesNotContain("Show appodeal video", first);
		Assert.Contains("AdMob banner shown: admob-banner-served", second);
		// Assert.Single requires exactly one match, so a doubled interstitial fails the test.
		Assert.Single(Regex.Matches(second, "AdMob interstitial shown: admob-interstitial-served"));
		Assert.Single(Regex.Matches(second, "Show appodeal (interstitial|video)"));
		Assert.Equal(0, PlayerPrefs.GetInt("adCounter", -1));
	}

	[Fact]
	public void MenuButtonsOpenTheirGamesAndTheLogoTheHomePage() {
		Assert.Contains("OpenURL: https://example.com/", Do("click logo"));
		Assert.Equal("Menu", Engine.scene);
		// Each pair is a button name and the scene it loads. Clicking home after each one means
		// every click starts from Menu.
		foreach (string[] button in new[] { new[] { "lishniy", "Lishnee" }, new[] { "cepochki", "Cepochki" }, new[] { "pari", "Pari" } }) {
			Do("click " + button[0]);
			Assert.Equal(button[1], Engine.scene);
			Do("click home");
			Assert.Equal("Menu", Engine.scene);
		}
	}
}
