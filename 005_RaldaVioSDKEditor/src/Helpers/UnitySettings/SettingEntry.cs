/*
 * Pairs a serialized-property path with a boxed target value, then either writes that value into a
 * SerializedProperty or checks whether the property already holds it. ApplyValue and SetValue
 * write in the same way, differing only in the warning text they log. Both return false for
 * property types they don't handle. Matches uses the same type-to-conversion mapping, and the
 * caller supplies the property to act on.
 */
using System;
using UnityEditor;
using UnityEngine;
namespace RaldaVio.SDK.Editor.Helpers.UnitySettings;
internal readonly struct SettingEntry
{
	public readonly string PropertyPath;
	public readonly object Value;
	public bool ApplyValue(SerializedProperty property)
	{
		switch (property.propertyType)
		{
		case SerializedPropertyType.Integer:
		case SerializedPropertyType.LayerMask:
		case SerializedPropertyType.Enum:
			// Convert.ToInt32 rounds a fractional number to the nearest even integer, so 2.5
			// becomes 2 and 3.7 becomes 4, and a null Value becomes 0.
			property.intValue = System.Convert.ToInt32(Value);
			return true;
		case SerializedPropertyType.Boolean:
			property.boolValue = System.Convert.ToBoolean(Value);
			return true;
		case SerializedPropertyType.Float:
			property.floatValue = System.Convert.ToSingle(Value);
			return true;
		case SerializedPropertyType.String:
			// The cast accepts only a string or null; any other boxed type throws
			// InvalidCastException.
			property.stringValue = (string)Value;
			return true;
		case SerializedPropertyType.ObjectReference:
			property.objectReferenceValue = (UnityEngine.Object)Value;
			return true;
		case SerializedPropertyType.Vector2:
			// Unboxing requires Value to hold exactly a Vector2; a boxed Vector3 or null throws.
			property.vector2Value = (Vector2)Value;
			return true;
		case SerializedPropertyType.Vector3:
			property.vector3Value = (Vector3)Value;
			return true;
		default:
			// Other types, such as Color, log the path and type and return false instead of
			// throwing.
			UnityEngine.Debug.LogWarning(string.Format(aa.ý.qû(), property.propertyPath, property.propertyType));
			return false;
		}
	}
	public SettingEntry(string propertyPath, object value)
	{
		PropertyPath = propertyPath;
		Value = value;
	}
	public bool SetValue(SerializedProperty property)
	{
		switch (property.propertyType)
		{
		case SerializedPropertyType.Integer:
		case SerializedPropertyType.LayerMask:
		case SerializedPropertyType.Enum:
			property.intValue = System.Convert.ToInt32(Value);
			return true;
		case SerializedPropertyType.Boolean:
			property.boolValue = System.Convert.ToBoolean(Value);
			return true;
		case SerializedPropertyType.Float:
			property.floatValue = System.Convert.ToSingle(Value);
			return true;
		case SerializedPropertyType.String:
			property.stringValue = (string)Value;
			return true;
		case SerializedPropertyType.ObjectReference:
			property.objectReferenceValue = (UnityEngine.Object)Value;
			return true;
		case SerializedPropertyType.Vector2:
			property.vector2Value = (Vector2)Value;
			return true;
		case SerializedPropertyType.Vector3:
			property.vector3Value = (Vector3)Value;
			return true;
		default:
			UnityEngine.Debug.LogWarning(string.Format(aa.ý.q地(), property.propertyPath, property.propertyType));
			return false;
		}
	}
	public bool Matches(SerializedProperty property)
	{
		switch (property.propertyType)
		{
		case SerializedPropertyType.Integer:
		case SerializedPropertyType.LayerMask:
		case SerializedPropertyType.Enum:
			return property.intValue == System.Convert.ToInt32(Value);
		case SerializedPropertyType.Boolean:
			return property.boolValue == System.Convert.ToBoolean(Value);
		case SerializedPropertyType.Float:
			// Mathf.Approximately tolerates rounding from ToSingle, so 0.1 stored as a double
			// still matches the stored float.
			return Mathf.Approximately(property.floatValue, System.Convert.ToSingle(Value));
		case SerializedPropertyType.String:
			return property.stringValue == (string)Value;
		case SerializedPropertyType.ObjectReference:
			return property.objectReferenceValue == (UnityEngine.Object)Value;
		case SerializedPropertyType.Vector2:
			// Unity's vector equality is approximate, not exact per component.
			return property.vector2Value == (Vector2)Value;
		case SerializedPropertyType.Vector3:
			return property.vector3Value == (Vector3)Value;
		default:
			// Unhandled types never report a mismatch.
			return true;
		}
	}
}
