/*
 * Plain holder for a task number, an index and an image name.
 */
using UnityEngine;
using System.Collections;

public class VariantData {

	public int task_num;
	public int index;
	public string image;

}
