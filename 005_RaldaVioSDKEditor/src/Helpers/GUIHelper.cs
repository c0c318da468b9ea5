/*
 * Editor GUI helpers built on Unity's immediate-mode layout calls, shared by editor windows and
 * inspectors. Most methods must run inside an OnGUI pass, since they open and close layout groups
 * in matched pairs and read Event.current. The centering methods pair FlexibleSpace on both sides
 * of the content so it is pushed to the middle of the available area. The style properties build
 * new objects on each access instead of caching them.
 */
using UnityEditor;
using UnityEngine;
using System;

namespace RaldaVio.SDK.Editor.Helpers
{
    public static class GUIHelper
    {
        public static GUIContent BinIconContent => EditorGUIUtility.IconContent("TreeEditor.Trash");
        public static GUIStyle GroupBox => new GUIStyle("GroupBox");
        public static GUIStyle BoxedElementStyle => EditorStyles.helpBox;
        public static GUIStyle ContainerStyle => GUI.skin.box;

        /// <summary>
        /// Centres the message both ways in the remaining area. The button is drawn only when an
        /// action is given, and the action runs on the click frame.
        /// </summary>
        public static void DrawMessageOfCenterScreen(string message, Action action = null, string actionBTN = "")
        {
            EditorGUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            EditorGUILayout.BeginVertical();
            GUILayout.FlexibleSpace();
            
            GUILayout.Label(message, EditorStyles.largeLabel);

            if (action != null)
            {
                if (GUILayout.Button(actionBTN))
                {
                    action.Invoke();
                }
            }
            
            GUILayout.FlexibleSpace();
            EditorGUILayout.EndVertical();
            GUILayout.FlexibleSpace();
            EditorGUILayout.EndHorizontal();
        }
        
        /// <summary>
        /// A passed-in style is changed in place (rich text on, centred alignment), so the caller's
        /// style keeps these settings. The padding values add fixed space outside the flexible
        /// spaces, which moves the centre point off-centre.
        /// </summary>
        public static void CenterLabel(string label, GUIStyle style = null, float left = 0, float top = 0, float right = 0, float bottom = 0)
        {
            if (style == null)
            {
                style = new GUIStyle(GUI.skin.label);
            }
            
            style.richText = true;
            style.alignment = TextAnchor.MiddleCenter;
            
            EditorGUILayout.BeginVertical();
            GUILayout.Space(top);
            GUILayout.FlexibleSpace();
            
            EditorGUILayout.BeginHorizontal();
            GUILayout.Space(left);
            
            GUILayout.FlexibleSpace();
            GUILayout.Label(label, style);
            GUILayout.FlexibleSpace();
            
            GUILayout.Space(right);
            EditorGUILayout.EndHorizontal();
            
            GUILayout.FlexibleSpace();
            GUILayout.Space(bottom);
            EditorGUILayout.EndVertical();
        }
        
        /// <summary>
        /// Lays out the same way as CenterLabel, with the same centred alignment and flexible space
        /// on both sides, and also changes a passed-in style in place.
        /// </summary>
        public static void LeftLabel(string label, GUIStyle style = null, float left = 0, float top = 0, float right = 0, float bottom = 0)
        {
            if (style == null)
            {
                style = new GUIStyle(GUI.skin.label);
            }
            
            style.richText = true;
            style.alignment = TextAnchor.MiddleCenter;
            
            EditorGUILayout.BeginVertical();
            GUILayout.Space(top);
            GUILayout.FlexibleSpace();
            
            EditorGUILayout.BeginHorizontal();
            GUILayout.Space(left);
            
            GUILayout.FlexibleSpace();
            GUILayout.Label(label, style);
            GUILayout.FlexibleSpace();
            
            GUILayout.Space(right);
            EditorGUILayout.EndHorizontal();
            
            GUILayout.FlexibleSpace();
            GUILayout.Space(bottom);
            EditorGUILayout.EndVertical();
        }
        
        /// <summary>
        /// The caller owns the open flag and passes it by ref. Each click flips it, and the prefix
        /// is ▼ when open and ▶ when closed.
        /// </summary>
        public static void DrawOpenButton(string label, ref bool isOpen, GUIStyle style)
        {
            if (GUILayout.Button((isOpen ? "▼" : "▶") + "   " + label, style))
            {
                isOpen = !isOpen;
            }
        }
        
        /// <summary>
        /// Builds a new 1x1 texture filled with the color, for use as a flat background. Apply
        /// uploads the pixel so it can be drawn.
        /// </summary>
        public static Texture2D GetTextureWithColor(Color colorTexture)
        {
            Texture2D res = new Texture2D(1, 1);
            res.SetPixels(new[] { colorTexture });
            res.Apply();
            
            return res;
        }
        
        /// <summary>
        /// Reports whether the key was released while the control named controlName, set with
        /// GUI.SetNextControlName, has focus. fieldValue is always set to the value passed in, so
        /// callers can test and read in one expression.
        /// </summary>
        public static bool KeyPressed<T>(this T s, string controlName, KeyCode key, out T fieldValue)
        {
            fieldValue = s;
            if (Event.current.type != EventType.KeyUp)
            {
                return false;
            }

            if (GUI.GetNameOfFocusedControl() != controlName)
            {
                return false;
            }

            return Event.current.keyCode == key;
        }
    }
}
