// The host's part for the window framework: the window root and black layer of the UI manager's prefab,
// the top bar's options button, and the window prefabs the game loads (the generic and work-in-progress
// dialogs, the options screen), built in code with the game's own components (art is blank).
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Example
{
    using static Scenes;

    /// <summary>
    /// Register builds the window prefabs, and UiManager, DebugPages, Theme and TopBar each fill an
    /// object the game already has. Button is also used by the other scene classes.
    /// </summary>
    public static class WindowsScenes
    {
        /// <summary>
        /// Five footprint paths are written before any prefab is built; the rate us path is written
        /// just before its own prefab.
        /// </summary>
        public static void Register(PrefabFootprintConfig footprint)
        {
            footprint.generic = "generic-dialog";
            footprint.workInProgress = "wip-dialog";
            footprint.options = "options-screen";
            footprint.ageGate = "age-gate";
            footprint.paytable = "paytable";
            // The paytable is a plain WindowV2 with two PaytablePage children: Pays, whose text is
            // left to be filled, and TournamentRules with a fixed text.
            Player.Prefab(footprint.paytable, go =>
            {
                go.AddComponent<RectTransform>();
                WindowV2 window = go.AddComponent<WindowV2>();
                Button("Close", go.transform, window, "CloseButton", "X");
                PaytablePage pays = Ui("Pays", go.transform).AddComponent<PaytablePage>();
                pays._paysText = Text("Text", pays.transform);
                PaytablePage rules = Ui("TournamentRules", go.transform).AddComponent<PaytablePage>();
                // Only the rules page sets a layout; Pays keeps its default.
                rules._layout = PaytablePage.Layout.Tournament;
                Text("Text", rules.transform, "Win coins in the tournament theme to score; the best scores share the prize pool.");
            });
            footprint.rateUs = "review-questionnaire";
            Player.Prefab(footprint.rateUs, go =>
            {
                go.AddComponent<RectTransform>();
                // Review questionnaire: a title plus YES! and NOT REALLY buttons that call the
                // screen's own handlers.
                ReviewQuestionnaireScreen review = go.AddComponent<ReviewQuestionnaireScreen>();
                Text("Title", go.transform, "Are you enjoying the game?");
                Button("Yes", go.transform, review, "YesButtonClicked", "YES!");
                Button("No", go.transform, review, "NoButtonClicked", "NOT REALLY");
            });
            Player.Prefab(footprint.ageGate, AgeGate);
            Player.Prefab(footprint.options, Options);
            // The argument becomes the no button's label, here "No".
            Player.Prefab(footprint.generic, go => GenericDialog(go, "No"));
            // The work-in-progress dialog is a WindowV2 with a fixed title and a close button.
            Player.Prefab(footprint.workInProgress, go =>
            {
                go.AddComponent<RectTransform>();
                WindowV2 window = go.AddComponent<WindowV2>();
                Text("Title", go.transform, "Coming soon!");
                Button("Close", go.transform, window, "CloseButton", "X");
            });
        }

        /// <summary>The UI manager's window root, with the black layer that darkens the screen behind a window.</summary>
        public static void UiManager(GameObject go)
        {
            // The Windows canvas is created under go and becomes the window manager's root.
            GameObject windows = Ui("Windows", go.transform, typeof(Canvas));
            // go must already carry WindowManager and UiManager; if either is missing,
            // GetComponent returns null and the assignment throws NullReferenceException.
            go.GetComponent<WindowManager>()._windowRoot = windows.transform;
            UiManager ui = go.GetComponent<UiManager>();
            // The black layer is a child of Windows, with an Image and a CanvasGroup.
            ui._blackLayer = Ui("BlackLayer", windows.transform, typeof(Image), typeof(CanvasGroup)).GetComponent<Image>();
            // A 4 by 4 sprite over a fresh texture, with its pivot at the bottom-left corner.
            ui._blackLayerTexture = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
        }

        /// <summary>The admin debug buttons' second page, the pager with its bullet template, and the next page button.</summary>
        public static void DebugPages(OptionsScreenDebugButtons debug)
        {
            debug._secondPage = Ui("SecondPage", debug.transform).transform;
            debug._pager = Ui("Pager", debug.transform).AddComponent<Pager>();
            // The bullet template is a Toggle on an image and starts hidden.
            debug._pager._bulletPrefab = Ui("Bullet", debug._pager.transform, typeof(Image)).AddComponent<Toggle>();
            debug._pager._bulletPrefab.gameObject.SetActive(false);
            // The > button calls the debug buttons' NextPage.
            Button("NextPage", debug.transform, debug, "NextPage", ">");
        }

        /// <summary>A theme's end-of-spin step that asks for a review after a big win, after the paylines and wins.</summary>
        public static void Theme(GameObject go)
        {
            // The flow object is a child of the theme. SetParent with false keeps its local
            // position rather than its world one.
            GameObject flow = new GameObject("ReviewPopupFlow");
            flow.transform.SetParent(go.transform, false);
            flow.AddComponent<ReviewPopupFlow>().executionOrder = 50;
        }

        /// <summary>The top bar's options button, which glows after a while without a touch, its support badge, and the bar's fade.</summary>
        public static void TopBar(GameObject go)
        {
            // go must carry LobbyTopBar, whose OptionsButtonPressed the options button calls.
            LobbyTopBar bar = go.GetComponent<LobbyTopBar>();
            WindowButton options = Button("Options", go.transform, bar, "OptionsButtonPressed", "OPTIONS");
            // The idle animation sits on the options button. Its glow starts hidden and is passed
            // as _fx, with a _startDelay of 20f, both through SetField by name.
            UserInactivityAnimation idle = options.gameObject.AddComponent<UserInactivityAnimation>();
            GameObject glow = Ui("Glow", options.transform, typeof(Image));
            glow.SetActive(false);
            SetField(idle, "_fx", glow);
            SetField(idle, "_startDelay", 20f);
            // The support badge hangs under the options button and starts hidden.
            bar._supportBadge = Badge(options.transform);

            // The bar is not under the windows' canvas: it darkens with the black layer through its own fade.
            uGUIFadeController fade = Ui("Fade", go.transform, typeof(Image)).AddComponent<uGUIFadeController>();
            // The fade image starts disabled, so nothing covers the bar at first.
            fade._fadeView = fade.GetComponent<Image>();
            fade._fadeView.enabled = false;
        }

        /// <summary>
        /// Sets a field by name on the target's runtime type, public or not. A missing name makes
        /// GetField return null and SetValue throw NullReferenceException, and a value of the wrong
        /// type makes SetValue throw ArgumentException. Private fields declared in a base class are
        /// not found with these flags.
        /// </summary>
        static void SetField(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        }

        /// <summary>
        /// Adds a NotificationBadge with a text child under parent and returns it hidden.
        /// </summary>
        static NotificationBadge Badge(Transform parent)
        {
            NotificationBadge badge = Ui("Badge", parent).AddComponent<NotificationBadge>();
            badge._text = Text("Text", badge.transform);
            badge.gameObject.SetActive(false);
            return badge;
        }

        /// <summary>
        /// A slide toggle: an image with a label that repeats name, a knob, and ON and OFF texts as
        /// its two art objects.
        /// </summary>
        static SlideToggleControl Slide(string name, Transform parent)
        {
            SlideToggleControl toggle = Ui(name, parent, typeof(Image)).AddComponent<SlideToggleControl>();
            Text("Label", toggle.transform, name);
            toggle._knob = Ui("Knob", toggle.transform, typeof(Image)).transform;
            toggle._onArt = Text("On", toggle.transform, "ON").gameObject;
            toggle._offArt = Text("Off", toggle.transform, "OFF").gameObject;
            return toggle;
        }

        /// <summary>The options screen: a settings tab (music, sounds, notifications) and a help tab.</summary>
        static void Options(GameObject go)
        {
            // Options screen root: close, quit and version first, then the debug buttons, then the
            // tabs.
            go.AddComponent<RectTransform>();
            OptionsScreen options = go.AddComponent<OptionsScreen>();
            Button("Close", go.transform, options, "CloseButton", "X");
            options._closeGameButton = Button("Quit", go.transform, options, "QuitButtonPressed", "QUIT GAME").gameObject;
            options._version = Text("Version", go.transform);
            AutoScenes.DebugButtons(options);

            // The tab manager gets one Tab per name. The tab buttons sit on the screen root, while
            // the tab roots sit under Tabs.
            GenericTabManager tabs = Ui("Tabs", go.transform).AddComponent<GenericTabManager>();
            string[] names = { "Settings", "Help" };
            tabs._tabs = new GenericTabManager.Tab[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                WindowButton tabButton = Button(names[i] + "Tab", go.transform, tabs, "SelectTab", names[i].ToUpperInvariant());
                // The index passed to SelectTab is the tab's slot: 0 for Settings and 1 for Help.
                // Each tab's active and inactive art is a 2 by 2 sprite on a fresh texture.
                tabButton._intArgument = i;
                tabs._tabs[i] = new GenericTabManager.Tab
                {
                    _buttonImage = tabButton.GetComponent<Image>(),
                    _tabRoot = Ui(names[i], tabs.transform),
                    _active = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero),
                    _inactive = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero),
                };
            }

            // Index 0 is Settings, so music, sounds, notifications and paytable go there, and
            // index 1, Help, takes the rest.
            Transform settings = tabs._tabs[0]._tabRoot.transform;
            options._musicToggle = Slide("Music", settings);
            options._soundEffectToggle = Slide("Sounds", settings);
            // Notifications use a ToggleButton with two text arts rather than a slide toggle.
            options._notificationsToggle = Ui("Notifications", settings, typeof(Image)).AddComponent<ToggleButton>();
            options._notificationsToggle._onArt = Text("On", options._notificationsToggle.transform, "NOTIFICATIONS ON").gameObject;
            options._notificationsToggle._offArt = Text("Off", options._notificationsToggle.transform, "NOTIFICATIONS OFF").gameObject;
            options._paytableButton = Button("Paytable", settings, options, "ShowPaytable", "PAYTABLE").gameObject;

            Transform help = tabs._tabs[1]._tabRoot.transform;
            // Feedback and Contact us both call FeedbackButtonPressed. The feedback button is kept
            // as a Transform and the contact button as a GameObject.
            options._feedbackButton = Button("Feedback", help, options, "FeedbackButtonPressed", "FEEDBACK").transform;
            options._contactUsButton = Button("ContactUs", help, options, "FeedbackButtonPressed", "CONTACT US").gameObject;
            // The options screen's support badge sits under the contact button and starts hidden.
            options._supportBadge = Badge(options._contactUsButton.transform);
            options._reviewGameButton = Button("Review", help, options, "ReviewButtonPressed", "RATE US").gameObject;
            // The button is made without a label, so the single Text added here is the one kept as
            // _fbConnectButtonText.
            options._fbConnectButtonText = Text("Text", Button("Facebook", help, options, "FacebookButtonPressed").transform);
            // The text's parent is the button, so LobbyScenes.OptionsFacebook receives the
            // button's transform.
            LobbyScenes.OptionsFacebook(options._fbConnectButtonText.transform.parent);
            Button("EmailFriend", help, options, "EmailFriendButtonPressed", "EMAIL A FRIEND");
            Button("TextFriend", help, options, "TextFriendButtonPressed", "TEXT A FRIEND");
            Button("Age", help, options, "Clicked_Age", "SET AGE");
            options._restorePurchasesButton = Button("RestorePurchases", help, options, "RestorePurchasesButtonPressed", "RESTORE PURCHASES").gameObject;
        }

        /// <summary>
        /// A plain UI Button on an image, with that image as its target graphic and a text child.
        /// It has no WindowButton, so no call is wired.
        /// </summary>
        static Button UiButton(string name, Transform parent, string label)
        {
            Button button = Ui(name, parent, typeof(Image)).AddComponent<Button>();
            button.targetGraphic = button.GetComponent<Image>();
            Text("Text", button.transform, label);
            return button;
        }

        /// <summary>The age gate: digit pad, clear and OK, gender toggles, the error panel.</summary>
        static void AgeGate(GameObject go)
        {
            go.AddComponent<RectTransform>();
            // Every AgeGateScreen field is set through SetField by name. Only the close button
            // also carries a WindowButton, aimed at the screen's CloseButton.
            AgeGateScreen gate = go.AddComponent<AgeGateScreen>();
            Text("Title", go.transform, "How old are you?");
            SetField(gate, "_ageText", Text("Age", go.transform));
            SetField(gate, "_okButton", UiButton("OK", go.transform, "OK"));
            Button close = UiButton("Close", go.transform, "X");
            WindowButton closeCall = close.gameObject.AddComponent<WindowButton>();
            closeCall._target = gate;
            closeCall._method = "CloseButton";
            SetField(gate, "_closeButton", close);
            SetField(gate, "_clearButton", UiButton("Clear", go.transform, "CLEAR"));
            SetField(gate, "_maleToggle", Ui("Male", go.transform, typeof(Image)).AddComponent<Toggle>());
            SetField(gate, "_femaleToggle", Ui("Female", go.transform, typeof(Image)).AddComponent<Toggle>());
            SetField(gate, "_errorMessage", "Please enter your age.");
            SetField(gate, "_errorMessageUnderage", "Sorry, you must be 18 or older to play.");
            // The error panel is built together with its text and then hidden.
            GameObject error = Ui("Error", go.transform, typeof(Image));
            SetField(gate, "_errorPanel", (RectTransform)error.transform);
            SetField(gate, "_errorText", Text("Text", error.transform));
            error.SetActive(false);
            Transform pad = Ui("Digits", go.transform).transform;
            var digits = new System.Collections.Generic.List<AgeGateScreen.DigitButton>();
            // Ten digit buttons, 0 to 9. Each is named and labelled with its digit and keeps that
            // digit as the string _digit.
            for (int d = 0; d < 10; d++)
                digits.Add(new AgeGateScreen.DigitButton { _digit = d.ToString(), _button = UiButton(d.ToString(), pad, d.ToString()) });
            SetField(gate, "_digitButtons", digits);
        }

        /// <summary>
        /// The window button every builder here uses: an image with a WindowButton that calls
        /// method on target. When label is null no text child is added, which callers rely on when
        /// they add and keep their own text, as GenericDialog and the watch-to-earn button do.
        /// </summary>
        internal static WindowButton Button(string name, Transform parent, MonoBehaviour target, string method, string label = null)
        {
            GameObject go = Ui(name, parent, typeof(Image));
            WindowButton button = go.AddComponent<WindowButton>();
            button._target = target;
            button._method = method;
            if (label != null) Text("Text", go.transform, label);
            return button;
        }

        /// <summary>
        /// The yes and no buttons are made without labels, so the texts added right after can be
        /// kept as fields; yes always reads OK, and no takes the argument.
        /// </summary>
        static void GenericDialog(GameObject go, string no)
        {
            go.AddComponent<RectTransform>();
            GenericDialog dialog = go.AddComponent<GenericDialog>();
            dialog._title1 = Text("Title", go.transform);
            dialog._bodyText = Text("Body", go.transform);
            dialog._yesButton = Button("Yes", go.transform, dialog, "YesButtonClicked").gameObject;
            dialog._yesButtonText = Text("Text", dialog._yesButton.transform, "OK");
            dialog._noButton = Button("No", go.transform, dialog, "NoButtonClicked").gameObject;
            dialog._noButtonText = Text("Text", dialog._noButton.transform, no);
            dialog._closeButton = Button("Close", go.transform, dialog, "CloseButton", "X").gameObject;
        }
    }
}
