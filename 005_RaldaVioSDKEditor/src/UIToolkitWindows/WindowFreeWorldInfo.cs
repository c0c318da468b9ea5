/*
 * Shows a fixed-size editor window that reports an exported size string and offers two buttons
 * that open web pages. ShowWindow stores the string in a static field, obtains the window
 * (creating it runs OnEnable, which builds the UXML layout and binds the label and buttons), then
 * calls Setup to center the window and fill in the label.
 */
using UnityEditor;
using UnityEngine;
using UnityEngine.UIElements;

namespace RaldaVio.SDK.Editor.UIToolkitWindows
{
    public class WindowFreeWorldInfo : EditorWindow
    {
        private VisualElement Root;
        private Label LabelTitle;
        private CUIToolkitButton BlockchainButton;
        private CUIToolkitButton DiscordButton;
        /// <summary>
        /// Static, so ShowWindow can store it before Setup reads it, and every instance sees the
        /// last value.
        /// </summary>
        private static string _bundlesizeInfo;

        private readonly Vector2 WindowSize = new Vector2(600f, 400f);

        private void OnEnable()
        {
          rootVisualElement.Clear();
          Root = rootVisualElement;
          AssetDatabase.LoadAssetAtPath<VisualTreeAsset>("Assets/Editor/DorranixSDK/UIToolkitWindows/WindowFreeWorldInfo.uxml").CloneTree(Root);
          LabelTitle = Root.Q<Label>("info");
          BlockchainButton = new CUIToolkitButton(Root, "btn-blockchain", OpenBlockchainLink);
          DiscordButton = new CUIToolkitButton(Root, "btn-discord", OpenDiscordLink);
          // Equal minimum and maximum sizes stop the user from resizing the window.
          this.maxSize = this.WindowSize;
          this.minSize = this.WindowSize;
          this.titleContent = new GUIContent("Info");
        }

        public static WindowFreeWorldInfo ShowWindow(string bundlesizeInfo) {
            // The true argument makes it a utility window; an already open window is reused.
            WindowFreeWorldInfo w = GetWindow<WindowFreeWorldInfo>(true);
            _bundlesizeInfo = bundlesizeInfo;
            w.Setup();
            return w;
        }

        private void Setup()
        {
            Rect mainWindowPosition = EditorGUIUtility.GetMainWindowPosition();
            Vector2 center = mainWindowPosition.center;
            // A main window at 0,0 sized 1920x1080 has center 960,540, giving top-left 660,340.
            this.position = new Rect(center - this.WindowSize / 2f, this.WindowSize);
            LabelTitle.text = "Your Free World was exported to " + _bundlesizeInfo + " .\n\nYou may now upload your free world to our online platform. In order to publish, you have to connect your free world to an FWC-1155 token on the blockchain.\n\nPlease verify your Discord account so you can be whitelisted with a free public NFT to publish your free world.";
        }

        private void OpenDiscordLink()
        {
            Application.OpenURL("https://discord.gg/example-community");
        }

        private void OpenBlockchainLink()
        {
            Application.OpenURL("https://world-platform.example/en/nft");
        }
    }
}
