/*
 * Describes a single validation issue as a serializable record of name, description, severity, an
 * optional GameObject and an optional fix callback. Every constructor chains to the three-argument
 * one, so name, description and type are always set, and the other overloads add the GameObject,
 * the callback or both. The fix methods invoke the callback when present and stop its exceptions
 * from escaping, with FixIssue also logging them. The locate methods log an error and return when
 * no GameObject is attached, and otherwise ping it in the editor.
 */
using System;
using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.Editor.Controllers
{
    [Serializable]
    public class IssueInfo
    {
        public string Name;
        public string Description;
        public IssueType Type;
        public GameObject RelatedGameObject;
        /// <summary>
        /// Unity's serializer does not store delegate fields, so this callback lives only in memory
        /// while the other fields can be serialized.
        /// </summary>
        public Action FixAction;
        
        public IssueInfo(string name, string description, IssueType type, 
            GameObject relatedGameObject) : this(name, description, type)
        {
            RelatedGameObject = relatedGameObject;
        }

        public IssueInfo(string name, string description, IssueType type)
        {
            Name = name;
            Description = description;
            Type = type;
        }
        
        public IssueInfo(string name, string description, IssueType type, 
            Action fixAction) : this(name, description, type)
        {
            FixAction = fixAction;
        }
        
        /// <summary>
        /// Exceptions thrown by the callback are logged with their stack trace rather than
        /// propagated to the caller, such as a UI button handler.
        /// </summary>
        public void FixIssue()
        {
            try
            {
                FixAction?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
        
        public void RunFix()
        {
            try
            {
                FixAction?.Invoke();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Chains through the GameObject constructor, which itself chains to the three-argument
        /// one, and sets the callback last.
        /// </summary>
        public IssueInfo(string name, string description, IssueType type, 
            GameObject relatedGameObject, Action fixAction) : this(name, description, type, relatedGameObject)
        {
            FixAction = fixAction;
        }
        
        public void ApplyFix()
        {
            try
            {
                FixAction?.Invoke();
            }
            catch (Exception)
            {
            }
        }
        
        public void PingGameObject()
        {
            if (RelatedGameObject == null)
            {
                Debug.LogError("GameObject is null!");
                return;
            }
            
            EditorGUIUtility.PingObject(RelatedGameObject);
        }
        
        public void HighlightGameObject()
        {
            if (RelatedGameObject == null)
            {
                Debug.LogError("GameObject is null!");
                return;
            }

            EditorGUIUtility.PingObject(RelatedGameObject);
        }

        public void FindGameObject()
        {
            if (RelatedGameObject == null)
            {
                Debug.LogError("GameObject is null!");
                return;
            }

            EditorGUIUtility.PingObject(RelatedGameObject);
        }

        public void LocateGameObject()
        {
            if (RelatedGameObject == null)
            {
                Debug.LogError("GameObject is null!");
                return;
            }

            EditorGUIUtility.PingObject(RelatedGameObject);
        }

        public void ShowGameObject()
        {
            if (RelatedGameObject == null)
            {
                Debug.LogError("GameObject is null!");
                return;
            }

            EditorGUIUtility.PingObject(RelatedGameObject);
        }
    }
}
