// The host's part: builds the scene's objects and wires them as the scene's inspector would.
using com.zalbevia.educationdepartment.audiocut;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Fylo.Example
{
    /// <summary>
    /// Screen points are world points: the canvas is 1920 x 1080 with its centre at (960, 540).
    /// The waveform spans x 560..1360 at y 800; the flight timeline spans x 160..1760 at y 300.
    /// </summary>
    public class FyloScene
    {
        /// <summary>
        /// Root of the UI tree; Find resolves paths only beneath it, so objects made with a null
        /// parent, such as the managers, Stage, Plane and the prefabs, are not reachable through
        /// Find.
        /// </summary>
        public readonly GameObject Canvas;

        /// <summary>
        /// Builds everything in one pass: LanguageManager, MessageHandler and AudioManager first,
        /// then the system setup, menu, panels, message window, debug text and cars. Later steps
        /// use objects returned by earlier ones, so BuildSystemSetup must come before the menu and
        /// BuildPlayer, which both take its handler.
        /// </summary>
        public FyloScene()
        {
            Canvas = Make("Canvas", null, 960, 540, 1920, 1080);
            Canvas.AddComponent<Canvas>();
            Add<LanguageManager>(Make("LanguageManager", null));
            var messages = Make("MessageHandler", null);
            messages.AddComponent<MessageHandler>();
            // Server sits on the same object as MessageHandler, so destroying that object by name
            // at shutdown removes both.
            messages.AddComponent<Server>();
            Add<AudioManager>(Make("AudioManager", null));
            var setup = BuildSystemSetup();
            var menu = Add<MenuPanelHandler>(Make("MenuPanel", Canvas.transform, 100, 1040, 200, 80));
            menu.MenuPanel = menu.gameObject;
            menu.SystemSetupPanel = setup.gameObject;
            menu.InfoPanel = Make("InfoPanel", Canvas.transform);
            // Label adds a child Text whose SetTextByLanguageType key is "SystemSetup" and hands
            // the same button back; InfoButton gets no such text.
            menu.SystemSetupButton = Label(Button("SystemSetupButton", menu.transform), "SystemSetup");
            menu.InfoButton = Button("InfoButton", menu.transform);

            // Full-canvas PanelManager; the player and audio-edit panels are built as its
            // children, and BuildPlayer adds PositionListHandler to this very object.
            var panels = Add<PanelManager>(Make("PanelManager", Canvas.transform, 960, 540, 1920, 1080));
            BuildPlayer(panels.transform, setup);
            BuildAudioEdit(panels.transform);

            var window = Add<MessageWindow>(Make("MessageWindow", Canvas.transform, 960, 540, 600, 300));
            // dialogPrefab is a private serialized field of MessageWindow, so it is filled by name
            // rather than assigned.
            UnityHost.SetField(window, "dialogPrefab", BuildDialog());
            var debugText = Make("DebugText", Canvas.transform, 960, 20, 1920, 40).AddComponent<NonBreakingSpaceTextComponent>();
            UnityHost.SetField(Add<DebugManager>(Make("DebugManager", null)), "textMesh", debugText.GetComponent<Text>());

            var cars = Add<CarsManager>(Make("Cars", null));
            // Prefab returns the object it was given, so the CarAutoGo component and the two child
            // lights added next end up on the object CarPrefab refers to.
            cars.CarPrefab = Prefab(Make("Car", null));
            Add<CarAutoGo>(cars.CarPrefab);
            Make("LightLeft", cars.CarPrefab.transform).AddComponent<Light>();
            Make("LightRight", cars.CarPrefab.transform).AddComponent<Light>();
        }

        /// <summary>An object under the canvas (or anywhere) by its path, inactive ones included.</summary>
        public T Find<T>(string path)
        {
            // Paths are relative to the canvas, e.g. "SystemSetupPanel/LanguageSelect/Dropdown";
            // Transform.Find returns null for a path that matches nothing, and the GetComponent
            // call then throws.
            return Canvas.transform.Find(path).GetComponent<T>();
        }

        SystemSetupHandler BuildSystemSetup()
        {
            // LanguageSelect is made first, so its Start hooks the dropdown before the saved choice is applied.
            var language = Make("LanguageSelect", null);
            // The dropdown and its Label exist under LanguageSelect before that object gets its
            // LanguageSelect component a few steps later.
            var dropdown = Make("Dropdown", language.transform).AddComponent<Dropdown>();
            Make("Label", dropdown.transform).AddComponent<Text>();
            foreach (var option in new[] { "English", "简体中文", "繁體中文" }) dropdown.options.Add(new Dropdown.OptionData(option));
            // Index 2 picks the third of the three options; no listener is attached yet, so the
            // onValueChanged call made by this setter reaches no handler.
            dropdown.value = 2;
            language.AddComponent<LanguageSelect>();

            var panel = Make("SystemSetupPanel", Canvas.transform, 960, 540, 800, 600);
            // LanguageSelect was made without a parent; moving it under the panel places it inside
            // the settings panel and makes it reachable from the canvas.
            language.transform.SetParent(panel.transform);
            var setup = panel.AddComponent<SystemSetupHandler>();
            setup.LanguageSelectDropdown = dropdown;
            // These sliders, toggles and the input field keep Make's defaults: world position (0,
            // 0) and size 100 x 30.
            setup.BoldSizeSlider = Make("BoldSize", panel.transform).AddComponent<Slider>();
            setup.HaloScaleSlider = Make("HaloScale", panel.transform).AddComponent<Slider>();
            setup.ColorScaleSlider = Make("ColorScale", panel.transform).AddComponent<Slider>();
            setup.PointLightSlider = Make("PointLight", panel.transform).AddComponent<Slider>();
            setup.BrightnessSlider = Make("Brightness", panel.transform).AddComponent<Slider>();
            setup.FrameStatusToggle = Make("FrameStatus", panel.transform).AddComponent<Toggle>();
            setup.RangeStatusToggle = Make("RangeStatus", panel.transform).AddComponent<Toggle>();
            setup.QuadLabelToggle = Make("QuadLabel", panel.transform).AddComponent<Toggle>();
            setup.GridToggle = Make("Grid", panel.transform).AddComponent<Toggle>();
            setup.PlayToggle = Make("Play", panel.transform).AddComponent<Toggle>();
            setup.PosStatusToggle = Make("PosStatus", panel.transform).AddComponent<Toggle>();
            setup.PosRangeToggle = Make("PosRange", panel.transform).AddComponent<Toggle>();
            setup.StageToggle = Make("StageToggle", panel.transform).AddComponent<Toggle>();
            setup.CollisionDistInputField = Make("CollisionDist", panel.transform).AddComponent<InputField>();
            // PlayPanel is a bottom strip under the canvas, not under this panel: 1920 x 80
            // centred at y 60, spanning y 20..100.
            setup.PlayPanel = Make("PlayPanel", Canvas.transform, 960, 60, 1920, 80);
            setup.Stage = Make("Stage", null);
            setup.Plane = Make("Plane", null);
            setup.RangeCube = Make("RangeCube", null);
            // Three toggles start on; PosStatusToggle is the same toggle that BuildPlayer hands to
            // PositionListHandler.
            setup.PlayToggle.isOn = true;
            setup.StageToggle.isOn = true;
            setup.PosStatusToggle.isOn = true;
            return setup;
        }

        void BuildPlayer(Transform panels, SystemSetupHandler setup)
        {
            var player = Add<FyloPlayer>(Make("FyloPlayerPanel", panels, 960, 540, 1920, 1080));
            // FyloPlayer.LoadDancestep looks up a child named "Sphere" in each copy of this prefab
            // and hides it, so that child name must stay.
            var drone = Prefab(Make("Drone", null));
            drone.AddComponent<Toggle>();
            Make("Sphere", drone.transform);
            var body = Make("Body", drone.transform);
            Add<PropellerManager>(Make("Propeller0", body.transform));
            // Propeller0 keeps the component's default clockwise value; only Propeller1 is set to
            // false.
            Add<PropellerManager>(Make("Propeller1", body.transform)).clockwise = false;
            UnityHost.SetField(player, "dronePrefab", drone);

            // Right-hand column of the player panel: 400 x 800 centred at (1700, 540), spanning x
            // 1500..1900 and y 140..940.
            var scrollPanel = Make("ScrollPanel", player.transform, 1700, 540, 400, 800);
            // On PanelManager, which stays active, so the list sees every load while it is switched off or the player is hidden.
            var list = Add<PositionListHandler>(panels.gameObject);
            list.scrollRect = (RectTransform)Make("ScrollRect", scrollPanel.transform, 1700, 540, 400, 700).transform;
            list.PosScrollList = Make("Content", list.scrollRect);
            list.Handle = Make("Handle", list.scrollRect);
            list.PositionStatusToggle = setup.PosStatusToggle;
            setup.ScrollPanel = scrollPanel;
            list.TotalText = Make("TotalText", scrollPanel.transform, 1700, 920, 400, 40).AddComponent<Text>();
            // Row prefab, 400 x 30, with one child "Text" that carries both the text and the
            // Button; the Find by that name picks up the child made on the previous line.
            var row = Prefab(Make("Row", null, 0, 0, 400, 30));
            Make("Text", row.transform, 0, 0, 400, 30).AddComponent<TMP_Text>();
            row.transform.Find("Text").gameObject.AddComponent<Button>();
            list.PosListItemPrefab = row;

            var open = Button("AudioEditButton", player.transform);
            // AudioEditModule.Instance is read when the button is clicked, not now, so it refers
            // to the module that BuildAudioEdit makes after this method returns.
            open.onClick.AddListener(() =>
            {
                PanelManager.Instance.SwitchPanel("AudioEdit");
                AudioEditModule.Instance.Init(0);
            });
        }

        void BuildAudioEdit(Transform panels)
        {
            var panel = Add<BasePanel>(Make("AudioEditPanel", panels, 960, 540, 1920, 1080)).transform;
            // The module, waveform, cut waveform and tool overlay all share the rectangle 800 x
            // 200 centred at (960, 800); CutWave alone starts 0 wide.
            var module = Add<AudioEditModule>(Make("AudioEditModule", panel, 960, 800, 800, 200));
            var wave = Make("Wave", module.transform, 960, 800, 800, 200).AddComponent<RawImage>();
            var cutWave = Make("CutWave", wave.transform, 960, 800, 0, 200).AddComponent<RawImage>();
            var cutWaveDrag = Add<CutWaveImgOperation>(cutWave.gameObject);
            Drag(cutWave.gameObject, cutWaveDrag.beginDragPerform, cutWaveDrag.onDragPerform, cutWaveDrag.endDargPerform);

            var tool = Add<AudioCutToolModule>(Make("AudioCutToolModule", module.transform, 960, 800, 800, 200));
            tool.audioWaveImg = wave;
            // Line takes its height from the tool's sizeDelta.y, so both cut lines are 200 tall
            // and start at the tool's left edge.
            tool.startLineImg = Line("StartLine", tool.transform);
            tool.endLineImg = Line("EndLine", tool.transform);
            var start = Add<StartLineCuterOperation>(tool.startLineImg.gameObject);
            var end = Add<EndLineCuterOperation>(tool.endLineImg.gameObject);
            // The two operation types are handled through object so one loop can fill the same
            // four private fields on each; the cast to Component reaches the Image on the line's
            // own object.
            foreach (object line in new object[] { start, end })
            {
                var image = ((Component)line).GetComponent<Image>();
                UnityHost.SetField(line, "audioEditModule", module);
                UnityHost.SetField(line, "toolModule", tool);
                UnityHost.SetField(line, "self", image);
                UnityHost.SetField(line, "select_time_display", Make("Time", image.transform, 0, 0, 60, 20).AddComponent<Text>());
            }
            Drag(start.gameObject, start.beginDragPerform, start.onDragPerform, start.endDargPerform);
            // null skips the begin-drag listener in Drag, so the end line handles only drag and
            // end-drag.
            Drag(end.gameObject, null, end.onDragPerform, end.endDargPerform);
            UnityHost.SetField(tool, "displayLineImg", Line("DisplayLine", tool.transform));
            UnityHost.SetField(tool, "startLineCuterOperation", start);
            UnityHost.SetField(tool, "endLineCuterOperation", end);

            // Button bar 800 x 60 at y 660 spans y 630..690, just below the waveform's 700..900.
            var buttons = Make("AudioButtons", module.transform, 960, 660, 800, 60);
            var play = Button("PlayButton", buttons.transform);
            play.onClick.AddListener(module.OnPlayPauseBtnClick);
            Button("EditButton", buttons.transform).onClick.AddListener(module.OnEditBeginClick);
            // The file button sits directly under the module, outside the button bar, with a child
            // Text.
            var select = Button("SelectFileButton", module.transform);
            select.onClick.AddListener(module.OnOpenSelectPerformsClick);
            Make("Text", select.transform).AddComponent<Text>();
            UnityHost.SetField(module, "waveImage", wave);
            UnityHost.SetField(module, "cutWaveImage", cutWave);
            UnityHost.SetField(module, "playTimeDisplay", Make("PlayTime", module.transform).AddComponent<Text>());
            UnityHost.SetField(module, "totalTimeDisplay", Make("TotalTime", module.transform).AddComponent<Text>());
            UnityHost.SetField(module, "Text_SongName", Make("SongName", module.transform).AddComponent<Text>());
            UnityHost.SetField(module, "audioCutToolModule", tool);
            UnityHost.SetField(module, "audioButtonModule", buttons);
            UnityHost.SetField(module, "loadingImg", Make("Loading", module.transform));
            UnityHost.SetField(module, "selectFileBtn", select);
            UnityHost.SetField(module, "playBtn", play);

            // Timeline strip 1600 x 100 at y 300, so its DisplayLine gets height 100 from Line.
            var timeline = Add<FlightTimelineMatchModule>(Make("flight_timeline_matching", panel, 960, 300, 1600, 100));
            timeline.timeline_image = Make("Timeline", timeline.transform, 960, 300, 1600, 100).AddComponent<Image>();
            Make("songlist", timeline.transform, 960, 300, 1600, 100);
            var displayLine = Line("DisplayLine", timeline.transform);
            Drag(displayLine.gameObject, timeline.OnBeginDragDisplayLine, timeline.OnDragDisplayLine, timeline.OnEndDragDisplayLine);
            var timelinePlay = Button("PlayButton", timeline.transform);
            timelinePlay.onClick.AddListener(timeline.OnPlayPauseBtnClick);
            var delete = Button("DeleteButton", timeline.transform);
            delete.onClick.AddListener(timeline.OnClearBtnClick);
            var save = Button("SaveButton", timeline.transform);
            save.onClick.AddListener(timeline.OnSaveCombieClick);
            Button("NextSceneButton", timeline.transform).onClick.AddListener(timeline.OnNextSceneClick);
            var texts = new Text[3];
            // Time0, Time1 and Time2 are passed together as the time_text array, in that order.
            for (int i = 0; i < texts.Length; i++) texts[i] = Make("Time" + i, timeline.transform).AddComponent<Text>();
            var guide = Make("Guide", timeline.transform).AddComponent<Text>();
            Add<SetTextByLanguageType>(guide.gameObject).key = "Guide";
            UnityHost.SetField(timeline, "displaylineImg", displayLine);
            UnityHost.SetField(timeline, "time_text", texts);
            UnityHost.SetField(timeline, "playTimeDisplay", Make("PlayTime", timeline.transform).AddComponent<Text>());
            UnityHost.SetField(timeline, "songitem_prefab", BuildSongItem());
            var wait = Make("Wait", timeline.transform);
            wait.SetActive(false);
            UnityHost.SetField(timeline, "waitImg", wait);
            UnityHost.SetField(timeline, "Guide_Text", guide);
            UnityHost.SetField(timeline, "playBtn", timelinePlay);
            // The same button fills both playBtn and PlayBtn, two separate fields whose names
            // differ only in case.
            UnityHost.SetField(timeline, "PlayBtn", timelinePlay);
            UnityHost.SetField(timeline, "DeleteBtn", delete);
            UnityHost.SetField(timeline, "SaveBtn", save);
        }

        GameObject BuildSongItem()
        {
            // Song item prefab 0 wide and 100 tall, holding the RawImage that SongCutItem's
            // private image field points to, plus its three drag listeners.
            var item = Prefab(Make("SongItem", null, 0, 0, 0, 100));
            var image = item.AddComponent<RawImage>();
            var songCut = Add<SongCutItem>(item);
            UnityHost.SetField(songCut, "image", image);
            Drag(item, songCut.beginDragPerform, songCut.onDragPerform, songCut.endDargPerform);
            return item;
        }

        GameObject BuildDialog()
        {
            var dialog = Prefab(Make("Dialog", null, 0, 0, 600, 300));
            var manager = Add<DialogManager>(dialog);
            manager.TitleText = Make("Title", dialog.transform).AddComponent<Text>();
            manager.ContentText = Make("Content", dialog.transform).AddComponent<Text>();
            manager.YesButton = Button("Yes", dialog.transform);
            manager.CancelButton = Button("Cancel", dialog.transform);
            // Instantiate copies the inactive state, so each dialog MessageWindow clones starts
            // inactive until DialogManager.Show is called on it.
            dialog.SetActive(false);
            return dialog;
        }

        /// <summary>
        /// Creates a named object, parents it, then sets its world position and size; the defaults
        /// give a 100 x 30 object at the world origin.
        /// </summary>
        static GameObject Make(string name, Transform parent, float x = 0, float y = 0, float width = 100, float height = 30)
        {
            var go = new GameObject(name);
            var rt = (RectTransform)go.transform;
            rt.SetParent(parent);
            rt.position = new Vector3(x, y, 0);
            rt.sizeDelta = new Vector2(width, height);
            return go;
        }

        static T Add<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }

        static GameObject Prefab(GameObject go)
        {
            UnityHost.MakePrefab(go);
            return go;
        }

        static Button Button(string name, Transform parent)
        {
            var go = Make(name, parent);
            var button = go.AddComponent<Button>();
            // The added Image becomes the button's image, which Selectable also uses as its target
            // graphic.
            button.image = go.AddComponent<Image>();
            return button;
        }

        static Button Label(Button button, string key)
        {
            var text = Make("Text", button.transform).AddComponent<Text>();
            text.gameObject.AddComponent<SetTextByLanguageType>().key = key;
            return button;
        }

        /// <summary>A line anchored at its parent's left edge, so its anchored x is measured from there.</summary>
        static Image Line(string name, Transform parent)
        {
            var line = Make(name, parent, 0, 0, 4, ((RectTransform)parent).sizeDelta.y).AddComponent<Image>();
            // Both anchors at (0, 0.5) pin the line to the parent's left edge at mid height;
            // anchoredPosition zero then puts it exactly there, and later x values are
            // parent-local offsets from that edge.
            line.rectTransform.anchorMin = line.rectTransform.anchorMax = new Vector2(0, 0.5f);
            line.rectTransform.anchoredPosition = Vector2.zero;
            return line;
        }

        static void Drag(GameObject go, UnityAction<BaseEventData> begin, UnityAction<BaseEventData> drag, UnityAction<BaseEventData> end)
        {
            // Each call adds a new EventTrigger; begin may be null, but drag and end are added
            // unchecked.
            var trigger = go.AddComponent<EventTrigger>();
            if (begin != null) trigger.beginDrag.AddListener(begin);
            trigger.drag.AddListener(drag);
            trigger.endDrag.AddListener(end);
        }
    }
}
