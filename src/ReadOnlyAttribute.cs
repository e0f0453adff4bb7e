using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif

/// <summary>
/// 인스펙터 창에서 회색으로 읽기 가능한 값으로 변경하는 어트리뷰트.
/// </summary>
public class ReadOnlyAttribute : PropertyAttribute {
    
}

#if UNITY_EDITOR
[CustomPropertyDrawer(typeof(ReadOnlyAttribute))]
public class ReadOnlyDrawer : PropertyDrawer {
    public override float GetPropertyHeight(SerializedProperty prop, GUIContent label) {
        return EditorGUI.GetPropertyHeight(prop, label, true);
    }
    public override void OnGUI(Rect rect, SerializedProperty prop, GUIContent label) {
        GUI.enabled = false;
        EditorGUI.PropertyField(rect,prop, label, true); 
        GUI.enabled = true;
    }
}
#endif
