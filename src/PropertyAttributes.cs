using UnityEngine;

/// <summary>
/// Editor drawers read these fields to list skins. The attribute itself holds no logic.
/// </summary>
public class SpineSkin : PropertyAttribute {
	public string startsWith = string.Empty;
	public string dataField = string.Empty;

	/// <summary>
	/// startsWith: Optional filter.
	/// dataField: For Multi-Skin Skeletons, specify the field name of the SkeletonData reference.
	/// </summary>
	public SpineSkin (string startsWith = "", string dataField = "") {
		this.startsWith = startsWith;
		this.dataField = dataField;
	}
}

/// <summary>
/// Same fields as SpineSkin, used to list animations.
/// </summary>
public class SpineAnimation : PropertyAttribute {
	public string startsWith = string.Empty;
	public string dataField = string.Empty;

	/// <summary>
	/// startsWith: Optional filter.
	/// dataField: For Multi-Skin Skeletons, specify the field name of the SkeletonData reference.
	/// </summary>
	public SpineAnimation (string startsWith = "", string dataField = "") {
		this.startsWith = startsWith;
		this.dataField = dataField;
	}
}

/// <summary>
/// Marker only, with no options.
/// </summary>
public class SpineAtlasRegion:UnityEngine.PropertyAttribute {
}
