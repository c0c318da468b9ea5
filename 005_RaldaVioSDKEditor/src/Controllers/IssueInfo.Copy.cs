/*
 * Holds one reported issue's type, texts, related objects and an optional fix callback;
 * FindGameObject selects the related GameObject in the editor when one is set, and FixIssue runs
 * the callback only if it was given.
 */
using System;
using RaldaVio.SDK.Editor.Helpers;
using RaldaVio.SDK.Editor.Managers;
using RaldaVio.SDK.Editor.PipelineScriptables;
using RaldaVio.SDK.Editor.Tags;
using RaldaVio.SDK.Editor.UIToolkitWindows;
using RaldaVio.SDK.Editor.Validations;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

namespace RaldaVio.SDK.Editor.Controllers
{
    public class IssueInfo
    {
        public IssueType Type;
        public string Name;
        public string Description;
        public UnityEngine.Object RelatedSelectable;
        public GameObject RelatedGameObject;
        public Action FixAction;
       
        public void FindGameObject()
        {
            if(RelatedGameObject==null)return;
            Selection.activeGameObject = RelatedGameObject;
        }
        
        public void FixIssue()
        {
            FixAction?.Invoke();
        }
    }
}
