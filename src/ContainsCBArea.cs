using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Whether an area (the ghost's boo area) overlaps the named area of any object with a tag, e.g.
/// the "ScareArea" of each "Victim".
/// </summary>
public class ContainsCBArea {
	private CBArea area;
	private string tag;
	private string areaName;
	private List<CBArea> otherAreas = new List<CBArea>();

	/// <summary>
	/// The area carries its own transform; the owner's transform is not needed for the test.
	/// </summary>
	public ContainsCBArea(Transform owner, CBArea area, string tag, string areaName) {
		this.area = area;
		this.tag = tag;
		this.areaName = areaName;
	}

	/// <summary>
	/// Collects the named area of every active object with the tag; call again when one appears.
	/// </summary>
	public void UpdateAreas() {
		otherAreas.Clear();
		foreach(GameObject obj in GameObject.FindGameObjectsWithTag(tag)) {
			CBArea otherArea = Container.GetCBAreaForTransform(areaName, obj.transform);
			if(otherArea != null) {
				otherAreas.Add(otherArea);
			}
		}
	}

	/// <summary>
	/// Areas of objects destroyed since UpdateAreas are skipped.
	/// </summary>
	public bool Contains() {
		foreach(CBArea otherArea in otherAreas) {
			if(otherArea != null && area.Overlaps(otherArea)) {
				return true;
			}
		}
		return false;
	}
}
