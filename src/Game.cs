/*
 * Runs the minigolf game as a single TorqueGame instance that owns the shared scene, camera, audio
 * and input state. Main creates the singleton and runs it. BeginRun builds a base scene graph and
 * camera, loads the XACT audio banks, pushes the per-gamepad input maps and shows the title
 * screen; OnBeginLoad and OnReadyToAdvance then move the front end forward. A course runs
 * StartCourse, then StartHole, BeginLoadHole and CheckHoleFinished, which load each hole on a
 * background thread and poll a flag until OnHoleLoaded switches the view to the hole's camera;
 * EndHole unloads it and restores the base camera. Menus that take focus form a stack, and while
 * it is non-empty the menu input map is pushed and gamepad events go to the top menu.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GarageGames.Torque.Core;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.Sim;
using GarageGames.Torque.Core.Xml;
using GarageGames.Torque.T3D;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.GUI;
using GarageGames.Torque.Platform;
using System.Threading;
using GarageGames.Torque.Materials;
using Microsoft.Xna.Framework.Audio;
using XnaContentZipper;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;

namespace NsMinigolf
{
	/// <summary>
	/// Game-wide hub reached through Instance; the hole and menu methods below expect BeginRun to
	/// have already created the scene view, base camera, focus list and input maps.
	/// </summary>
	public class Game : TorqueGame
	{
		/// <summary>
		/// Assigned in Main before Run is called, so Instance returns null until then.
		/// </summary>
		static Game _myGame;

		/// <summary>
		/// Created per course by StartCourse as the race or standard variant, and disposed and
		/// cleared by EndCourse.
		/// </summary>
		protected GameManager _gameManager = null;
		protected PathManager _pathManager = null;
		protected SurfaceManager _surfaceManager = null;
		protected TorqueSceneData _templateData = null;
		/// <summary>
		/// Folder that collects objects registered through RegisterCleanup for the current hole; it
		/// exists only from OnHoleLoaded until EndHole's ClearCleanup sets it back to null.
		/// </summary>
		protected TorqueFolder _missionCleanup = null;

		protected GUISceneview _sceneView = null;
		protected T3DSceneGraph _baseSceneGraph = null;
		/// <summary>
		/// Camera of the base scene graph used outside holes; EndHole hands the scene view back to
		/// it after a hole is unloaded.
		/// </summary>
		protected T3DCameraComponent _baseCamera = null;

		protected T3DSceneGraph _levelSceneGraph = null;
		/// <summary>
		/// Found by name in the loaded hole's scene and cleared by EndHole so the unloaded level
		/// objects are no longer referenced from here.
		/// </summary>
		protected T3DCameraComponent _levelCamera = null;

		/// <summary>
		/// Five maps: entries 0 to 3 each bind one gamepad for play, and entry 4 binds Start and B
		/// on every gamepad for game-level commands.
		/// </summary>
		private InputMap[] _inputMapGame;
		private InputMap _inputMapMenu;

		/// <summary>
		/// Points down the Z axis by default; Play3DSound uses its negation as each emitter's up
		/// vector.
		/// </summary>
		protected Vector3 gGlobalGravityDir = new Vector3(0.0f, 0.0f, -1.0f);

		/// <summary>
		/// Static property to provide global access to the Game singleton instance.
		/// </summary>
		public static Game Instance
		{
			get { return _myGame; }
		}

		public Vector3 GravityDirection
		{
			get { return gGlobalGravityDir; }
			set { gGlobalGravityDir = value; }
		}

		/// <summary>
		/// Gets the input map for game functions.
		/// </summary>
		public InputMap[] InputMapGame
		{
			get { return _inputMapGame; }
		}

		/// <summary>
		/// Gets preloaded scene data. (Used after PreLoad is complete)
		/// </summary>
		public TorqueSceneData TemplateData
		{
			get { return _templateData; }
		}

		public GUISceneview SceneView
		{
			get { return _sceneView; }
		}

		public T3DSceneGraph BaseSceneGraph
		{
			get { return _baseSceneGraph; }
		}

		public T3DCameraComponent BaseCamera
		{
			get { return _baseCamera; }
		}

		public T3DSceneGraph LevelSceneGraph
		{
			get { return _levelSceneGraph; }
		}

		public T3DCameraComponent LevelCamera
		{
			get { return _levelCamera; }
		}

		public AudioEngine SfxDevice
		{
			get { return _sfxDevice; }
		}

		public AudioListener Listener
		{
			get { return _listener; }
			set { _listener = value; }
		}

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		public static void Main()
		{
			// This must be used for all TorqueGame applications
			_myGame = new Game();

			// This starts the game's Run method. This call
			// will not return until TorqueGame.ShutDown
			// is called.
			_myGame.Run();
		}

		public Game()
		{
			// Guide.IsTrialMode, read in Update, depends on the gamer services this component
			// provides.
			Components.Add(new GamerServicesComponent(this));
		}

		// Menu Focus Routines
		List<Menu> _focusMenu;
		/// <summary>
		/// Pushes the menu input map only when the list goes from empty to one entry, so nested
		/// menus share a single push; the last menu added is the one that receives input.
		/// </summary>
		public void SetFocus(Menu menu)
		{
			if (_focusMenu.Count == 0)
			{
				InputManager.Instance.PushInputMap(_inputMapMenu);
			}

			_focusMenu.Add(menu);
		}

		/// <summary>
		/// Pops the menu input map once the last focused menu is removed, matching the single push
		/// in SetFocus.
		/// </summary>
		public void UnsetFocus(Menu menu)
		{
			_focusMenu.Remove(menu);

			if (_focusMenu.Count == 0)
			{
				InputManager.Instance.PopInputMap(_inputMapMenu);
			}
		}

		public bool IsFocusMenu()
		{
			return _focusMenu.Count > 0;
		}

		/// <summary>
		/// Returns the most recently focused menu; on an empty list the index is -1 and List
		/// throws, so callers check IsFocusMenu first, as Update does.
		/// </summary>
		public Menu GetFocusMenu()
		{
			return _focusMenu[_focusMenu.Count - 1];
		}

		/// <summary>
		/// Disposes the menu being replaced before making the new one visible; passing null
		/// disposes the current menu and leaves none shown.
		/// </summary>
		public void SetMenu(Menu menu)
		{
			if (_menu != null)
			{
				_menu.Dispose();
			}

			if (menu != null)
			{
				menu.SetVisible(true);
			}

			_menu = menu;
		}


		/// <summary>
		/// The manager type is picked from the game mode, and SetInitialHole must run before
		/// StartHole because StartHole reads the current course and hole names for the loading
		/// screen.
		/// </summary>
		public void StartCourse()
		{
			if (GameModeInfo.IsRace())
			{
				_gameManager = new RaceGameManager();
			}
			else
			{
				_gameManager = new StandardGameManager();
			}

			_pathManager = new PathManager();

			GameModeInfo.SetInitialHole();
			StartHole();
		}

		/// <summary>
		/// Requires a course started by StartCourse, since both per-course managers are disposed
		/// without null checks before returning to the main setup screen.
		/// </summary>
		public void EndCourse()
		{
			_gameManager.Dispose();
			_gameManager = null;

			_pathManager.Dispose();
			_pathManager = null;

			SetMenu(new SetupMainScreen());
		}

		public void StartHole()
		{
			SetMenu(new LoadingScreen(GameModeInfo.GetCurrentCourse().name, GameModeInfo.GetCurrentHole().name));

			// Give time to render "Loading" screen
			Instance.Engine.RealTimeSchedule.Schedule(50, BeginLoadHole);
		}

		/// <summary>
		/// Resets the loaded flag before starting the thread so the poll scheduled below cannot see
		/// a leftover true from the previous hole.
		/// </summary>
		public void BeginLoadHole(Object obj, ScheduledEventArguments args)
		{
			_holeLoaded = false;

			Thread LoadThread = null;
			LoadThread = new Thread(delegate()
			{
				// Pins the loader thread to one hardware thread with SetProcessorAffinity.
				Thread.CurrentThread.SetProcessorAffinity(new int[] { 5 });

				// Loads the hole through its own zipped content manager rather than the game's
				// Content; the flag is set only after Load returns, and CheckHoleFinished reads it
				// from the schedule.
				SceneLoader.Load(GameModeInfo.GetCurrentHolePath(), new ZippedContent("data\\Content.zip", Services), false);
				_holeLoaded = true;
				LoadThread = null;
			});

			LoadThread.Name = "Loading Thread";
			LoadThread.Priority = ThreadPriority.Highest;
			LoadThread.Start();

			// Starts polling for completion, so OnHoleLoaded runs from the real-time schedule
			// rather than inside the loader thread.
			Instance.Engine.RealTimeSchedule.Schedule(50, CheckHoleFinished);
		}

		protected bool _holeLoaded = false;
		/// <summary>
		/// Reschedules itself every 10 on the real-time schedule until the loader sets _holeLoaded,
		/// then calls OnHoleLoaded once and stops; meanwhile _menu must still be the LoadingScreen
		/// it casts to.
		/// </summary>
		public void CheckHoleFinished(Object obj, ScheduledEventArguments args)
		{
			if (_holeLoaded)
			{
				OnHoleLoaded();
				return;
			}else{
				// Scales the deserializer's done-to-total ratio by 3 and clamps to 1: with 10 of
				// 100 items done progress is 0.3, and with 40 of 100 it is 1.2, clamped to 1.0.
				float progress = ((float)SceneLoader.Deserializer.RecurseCurrentCount / (float)SceneLoader.Deserializer.RecurseTotalCount) * 3;
				if (progress > 1.0f)
				{
					progress = 1.0f;
				}
				(_menu as LoadingScreen).UpdateProgress(progress);
			}
			Instance.Engine.RealTimeSchedule.Schedule(10, CheckHoleFinished);
		}

		/// <summary>
		/// Order matters here: menus and focus are cleared and the cleanup folder is registered
		/// before the game manager's OnLoadLevel, so RegisterCleanup has a folder to use during
		/// that call.
		/// </summary>
		public void OnHoleLoaded()
		{
			MaterialManager.PreloadMaterials(null);

			// Kill any menus on screen.
			SetMenu(null);

			// Unsets from the top of the stack down; the last removal pops the menu input map that
			// SetFocus pushed.
			while (_focusMenu.Count > 0)
			{
				UnsetFocus(_focusMenu[_focusMenu.Count-1]);
			}

			// Find any mission content, and track for cleanup if possible
			_missionCleanup = new TorqueFolder();
			_missionCleanup.Name = "Mission Cleanup";
			TorqueObjectDatabase.Instance.Register(_missionCleanup);

			// Detaches the base graph's camera, then wires the hole's own camera and scene graph,
			// found by their registered names in the loaded scene, to the scene view.
			_baseSceneGraph.Camera = null;
			_levelCamera = TorqueObjectDatabase.Instance.FindObject<T3DCameraComponent>("CameraComponent");
			_levelSceneGraph = TorqueObjectDatabase.Instance.FindObject<T3DSceneGraph>("SceneGraph");
			_sceneView.Camera = _levelCamera;
			_levelSceneGraph.Camera = _levelCamera;

			_gameManager.OnLoadLevel();
		}

		/// <summary>
		/// Reverses OnHoleLoaded: the game manager ends the level and paths are reset before the
		/// scene is unloaded, then cleanup objects are unregistered and disposed, level references
		/// dropped, and the base camera restored.
		/// </summary>
		public void EndHole()
		{
			_gameManager.OnEndLevel();
			_pathManager.ResetPathList();
			SceneLoader.UnloadLastScene();

			ClearCleanup();
			_levelCamera = null;
			_levelSceneGraph = null;
			// Forces a collection right after dropping the level's scene, camera and cleanup
			// objects.
			GC.Collect();

			_sceneView.Camera = _baseCamera;
			_baseSceneGraph.Camera = _baseCamera;
		}

		/// <summary>
		/// Advances the hole index and repeats the loading-screen sequence; it does not call
		/// EndHole itself.
		/// </summary>
		public void NextHole()
		{
			GameModeInfo.HoleIndex++;
			StartHole();
		}

		/// <summary>
		/// Files the object under the current hole's cleanup folder before registering it, so
		/// EndHole's ClearCleanup unregisters and disposes it; usable only while that folder
		/// exists, between OnHoleLoaded and EndHole. Returns Register's result.
		/// </summary>
		public bool RegisterCleanup(TorqueObject obj)
		{
			obj.Folder = _missionCleanup;
			return TorqueObjectDatabase.Instance.Register(obj);
		}

		public void ClearCleanup()
		{
			ClearCleanup(_missionCleanup);
			_missionCleanup = null;
		}

		/// <summary>
		/// Depth-first: a folder's children are cleared before the folder itself is unregistered
		/// and, if IDisposable, disposed; a folder's scan stops at its first null child.
		/// </summary>
		public void ClearCleanup(TorqueObject current)
		{
			if (current is TorqueFolder)
			{
				using (IEnumerator<TorqueObject> items = (current as TorqueFolder).GetEnumerator())
					while (items.MoveNext() && items.Current != null)
					{
						ClearCleanup(items.Current);
					}
			}

			TorqueObjectDatabase.Instance.Unregister(current);

			if (current is IDisposable)
			{
				(current as IDisposable).Dispose();
			}
		}

		/// <summary>
		/// Counts the object plus all descendants, stopping each folder's scan at a null child: a
		/// folder holding one object and a subfolder with two objects gives 1 + 1 + (1 + 2) = 5.
		/// </summary>
		public int GetObjectCount(TorqueObject current)
		{
			int count = 1;

			if (!(current is TorqueFolder))
			{
				return count;
			}

			TorqueFolder folder = current as TorqueFolder;

			using (IEnumerator<TorqueObject> items = folder.GetEnumerator())
				while (items.MoveNext() && items.Current != null)
				{
					count += GetObjectCount(items.Current);
				}

			return count;
		}

		public List<string> BuildObjectString(TorqueObject current)
		{
			return BuildObjectString(current, "");
		}

		/// <summary>
		/// Emits one line per object, using Name or AutoName when Name is null, followed by the
		/// full type name in parentheses; each folder level adds two spaces of indent, so a child
		/// of the root starts with two spaces and a grandchild with four.
		/// </summary>
		public List<string> BuildObjectString(TorqueObject current, string depthString)
		{
			List<string> obStrings = new List<string>();

			if (current.Name != null)
			{
				obStrings.Add(depthString + current.Name + " (" + current.GetType().ToString() + ")");
			}
			else
			{
				obStrings.Add(depthString + current.AutoName + " (" + current.GetType().ToString() + ")");
			}

			if (!(current is TorqueFolder))
			{
				return obStrings;
			}

			string adjustString = depthString + "  ";

			TorqueFolder folder = current as TorqueFolder;

			using (IEnumerator<TorqueObject> items = folder.GetEnumerator())
				while (items.MoveNext() && items.Current != null)
				{
					obStrings.AddRange(BuildObjectString(items.Current, adjustString));
				}

			return obStrings;
		}

		/// <summary>
		/// Asking for the cue that is already current returns it without restarting; otherwise the
		/// old cue is stopped immediately and disposed before the new one is fetched and played. If
		/// GetCue returns null, _musicCue ends up null and so does the result.
		/// </summary>
		public Cue PlayMusic(string name)
		{
			Cue newCue = null;
			if (_musicCue != null && _musicCue.Name == name)
			{
				newCue = _musicCue;
			}
			else
			{
				if (_musicCue != null)
				{
					_musicCue.Stop(AudioStopOptions.Immediate);
					_musicCue.Dispose();
					_musicCue = null;
				}
				newCue = _soundbankMusic.GetCue(name);

				if (newCue != null)
					newCue.Play();

				_musicCue = newCue;
			}

			return _musicCue;
		}

		/// <summary>
		/// Plays a positional effect against the shared listener with the emitter's up opposite to
		/// gravity, and returns the cue, or null when the bank has no cue of that name.
		/// </summary>
		public Cue Play3DSound(string name, Vector3 position, Vector3 velocity)
		{
			Cue newCue = _soundbankSfx.GetCue(name);

			if (newCue != null)
			{
				AudioEmitter emitter = new AudioEmitter();
				emitter.Position = position;
				emitter.Up = -gGlobalGravityDir;
				emitter.Velocity = velocity;
				// Forward comes from velocity only when speed exceeds 0.1 (squared length over
				// 0.01); slower sounds keep the emitter's default facing, which also avoids
				// normalizing a zero vector.
				if (velocity.LengthSquared() > 0.01f)
				{
					emitter.Forward = Vector3.Normalize(velocity);
				}
				newCue.Apply3D(_listener, emitter);
				newCue.Play();
			}

			return newCue;
		}

		/// <summary>
		/// Plays a non-positional effect and returns the cue, or null when the sound bank has no
		/// such cue.
		/// </summary>
		public Cue Play2DSound(string name)
		{
			Cue newCue = _soundbankSfx.GetCue(name);

			if (newCue != null)
			{
				newCue.Play();
			}

			return newCue;
		}

		/// <summary>
		/// Starts true so Update can detect when trial mode ends, and is cleared after the unlock
		/// so that branch runs once.
		/// </summary>
		protected bool _wasTrialVersion = true;

		/// <summary>
		/// Replaces Content with a manager reading from the zip archive and makes it both the
		/// global and the current content manager of the Torque ResourceManager.
		/// </summary>
		protected override void LoadContent()
		{
			// Asset load from zip file
			Content = new ZippedContent("data\\Content.zip", Services);
			ResourceManager.Instance.GlobalContentManager = Content;
			ResourceManager.Instance.PushContentManager(Content);

			// base must be called after any tasks for global content initialization
			base.LoadContent();
		}

		/// <summary>
		/// base.BeginRun comes first, and the scene view is then looked up by the name
		/// DefaultSceneView, so that object must already be registered when this runs; the input
		/// maps are built before the focus list exists.
		/// </summary>
		protected override void BeginRun() 
		{
			base.BeginRun();

			// Fetch and buffer game input maps
			_CreateInputMaps();

			// Clear focus queue
			_focusMenu = new List<Menu>();

			_surfaceManager = new SurfaceManager();

			// The scene graph holds the scene data for the entire game
			// Typically this is only used for the Base UI and is Empty during game play
			_baseSceneGraph = new T3DSceneGraph();
			_baseSceneGraph.Name = "BaseSceneGraph";
			TorqueObjectDatabase.Instance.Register(_baseSceneGraph);
			// The base camera is a plain object carrying a camera component and a scene component
			// at the origin; both are added before the object is registered.
			TorqueObject cpObject = new TorqueObject();
			cpObject.Name = "BaseCamera";

			T3DCameraComponent cameraComponent = new T3DCameraComponent();
			cameraComponent.Name = "BaseCameraComponent";
			cpObject.Components.AddComponent(cameraComponent);

			T3DSceneComponent cpPosition = new T3DSceneComponent();
			cpPosition.Position = new Vector3(0, 0, 0);
			cpObject.Components.AddComponent(cpPosition);

			TorqueObjectDatabase.Instance.Register(cpObject);
			_baseCamera = cameraComponent;
			
			// Used to display the scene
			_sceneView = TorqueObjectDatabase.Instance.FindObject<GUISceneview>("DefaultSceneView");
			_sceneView.Camera = cameraComponent;
			_baseSceneGraph.Camera = _baseCamera;

			ReflectionMaterial.SetGlobalEnvironmentMap("data\\skies\\mgSkyGoldenHills");


			// Sound Bank Initialization

			_sfxDevice = new AudioEngine("data\\audio\\audioMinigolf.xgs");
			// The audio engine must exist before the wave and sound banks that are created against
			// it, and the sound banks before PlayMusic below.
			_listener = new AudioListener();

			_wavebankMusic = new WaveBank(_sfxDevice, "data\\audio\\MusicWavebank.xwb");
			_wavebankSfx = new WaveBank(_sfxDevice, "data\\audio\\SfxWavebank.xwb");

			_soundbankMusic = new SoundBank(_sfxDevice, "data\\audio\\MusicSoundbank.xsb");
			_soundbankSfx = new SoundBank(_sfxDevice, "data\\audio\\SfxSoundbank.xsb");


			// Start the background music before we load the data

			Instance.PlayMusic("Shell");
			// Assigned directly rather than through SetMenu, so nothing is disposed and SetVisible
			// is not called here; OnBeginLoad later casts _menu to TitleScreen.
			_menu = new TitleScreen();
		}

		/// <summary>
		/// Expects the title screen to still be the current menu, since it is cast and marked
		/// Loaded after the template scene and course list are built.
		/// </summary>
		public void OnBeginLoad()
		{
			// Perform any loading that heppens after intro splash plays
			// we use this opportunity to pass total load time

			// Load the dummy scene so that it will be preloaded for the loading screen later
			_templateData = SceneLoader.Load("data\\template\\template.txscene", new ZippedContent("data\\Content.zip", Services), true);

			// Fill out the course menu
			GameData.BuildCourseList();

			(_menu as TitleScreen).Loaded = true;
		}

		protected bool _loaded = false;
		/// <summary>
		/// Marks the front end as loaded, which enables the trial-upgrade check in Update, and
		/// moves on to player setup.
		/// </summary>
		public void OnReadyToAdvance()
		{
			_loaded = true;
			SetMenu(new SetupPlayerScreen());
		}

		private bool _menuMoved = false;
		private int _previousMenuX;
		private int _previousMenuY;
		private AudioEngine _sfxDevice;
		private AudioListener _listener;
		private WaveBank _wavebankMusic;
		private WaveBank _wavebankSfx;
		private SoundBank _soundbankMusic;
		private SoundBank _soundbankSfx;
		private Cue _musicCue;
		private Menu _menu;

		/// <summary>
		/// While a menu has focus, turns the menu map's left stick into discrete moves with
		/// hysteresis: a move starts when stick length passes 0.9 and is released only when it
		/// falls to 0.5 or below; the top menu then gets OnUpdate.
		/// </summary>
		protected override void Update(GameTime gameTime)
		{
			base.Update(gameTime);

			// Check for menu focus updates
			if (IsFocusMenu())
			{
				Move update = _inputMapMenu.MoveManager.Update((float)gameTime.ElapsedGameTime.TotalSeconds);

				if (update.Sticks.Count > 0)
				{
					Vector2 direction = new Vector2(update.Sticks[0].X, update.Sticks[0].Y);
					float length = direction.Length();
					bool breakout = ((_menuMoved && length > 0.5f) || (!_menuMoved && length > 0.9f));

					if (breakout != _menuMoved)
					{
						if (breakout)
						{
							int x = 0;
							int y = 0;

							// Picks the dominant axis, ties going to vertical: a stick at (0.95,
							// 0.1) has length about 0.955, over 0.9, and sends OnMove(1, 0, true);
							// when length later drops to 0.4 it sends OnMove(1, 0, false).
							if (Math.Abs(direction.X) > Math.Abs(direction.Y))
							{
								x = direction.X > 0 ? 1 : -1;
							}
							else
							{
								y = direction.Y > 0 ? 1 : -1;
							}

							_HandleMenuMove(x, y, true);
							_previousMenuX = x;
							_previousMenuY = y;
						}
						else
						{
							// The release reuses the stored direction of the press, so the menu
							// receives a matching pair even if the stick drifted.
							_HandleMenuMove(_previousMenuX, _previousMenuY, false);
						}

						_menuMoved = breakout;
					}
				}

				GetFocusMenu().OnUpdate();
			}

			// Do we need to see if the user upgraded their account?
			if (_wasTrialVersion && 
				!Guide.IsTrialMode &&
				_loaded)
			{
				// Runs once when trial mode ends after loading: content is unlocked and each
				// focused menu is told, iterating over a copy so changes a menu makes to the focus
				// list during OnBuyFullGame do not disturb the loop.
				_wasTrialVersion = false;
				GameData.UnlockBalls();
				GameData.UnlockCourses();

				// Do we need to update anything?
				if (IsFocusMenu())
				{
					List<Menu> listCopy = new List<Menu>(_focusMenu.Count);
					listCopy.AddRange(_focusMenu);

					foreach (Menu menu in listCopy)
					{
						if (menu != null)
						{
							menu.OnBuyFullGame();
						}
					}
				}
			}
		}

		/// <summary>
		/// Initializes all data including the input maps.
		/// </summary>
		protected void _CreateInputMaps()
		{
			// Validate that the devices are loaded
			InputManager.Instance.FindDevice("keyboard");
			InputManager.Instance.FindDevice("mouse");

			// Create an array of four input maps, and bind them to each player
			_inputMapGame = new InputMap[5];

			// Each player map binds the sticks as move sticks 0 and 1 and A and B as buttons 0 and
			// 1; shoulders and triggers share button slots 3 and 4, so either one drives the same
			// slot.
			for (int i = 0; i < 4; ++i)
			{
				_inputMapGame[i] = new InputMap();			
				_inputMapGame[i].MoveManager = new MoveManager();			
				int gamepad = InputManager.Instance.FindDevice("gamepad" + i);

				// Left Stick
				_inputMapGame[i].BindMove(gamepad, (int)XGamePadDevice.GamePadObjects.LeftThumbX, MoveMapTypes.StickAnalogHorizontal, 0);
				_inputMapGame[i].BindMove(gamepad, (int)XGamePadDevice.GamePadObjects.LeftThumbY, MoveMapTypes.StickAnalogVertical, 0);

				// Right Stick
				_inputMapGame[i].BindMove(gamepad, (int)XGamePadDevice.GamePadObjects.RightThumbX, MoveMapTypes.StickAnalogHorizontal, 1);
				_inputMapGame[i].BindMove(gamepad, (int)XGamePadDevice.GamePadObjects.RightThumbY, MoveMapTypes.StickAnalogVertical, 1);

				// Buttons
				_inputMapGame[i].BindMove(gamepad, (int)XGamePadDevice.GamePadObjects.A, MoveMapTypes.Button, 0);
				_inputMapGame[i].BindMove(gamepad, (int)XGamePadDevice.GamePadObjects.B, MoveMapTypes.Button, 1);
				_inputMapGame[i].BindMove(gamepad, (int)XGamePadDevice.GamePadObjects.RightShoulder, MoveMapTypes.Button, 3);
				_inputMapGame[i].BindMove(gamepad, (int)XGamePadDevice.GamePadObjects.LeftShoulder, MoveMapTypes.Button, 4);

				// Triggers
				_inputMapGame[i].BindMove(gamepad, (int)XGamePadDevice.GamePadObjects.RightTrigger, MoveMapTypes.Button, 3);
				_inputMapGame[i].BindMove(gamepad, (int)XGamePadDevice.GamePadObjects.LeftTrigger, MoveMapTypes.Button, 4);
			}

			// Debug controller
			// Create an generic control to start and end game
			// This "actor" doesn't have a visual/physical representation, more like a server/client kill switch

			_inputMapGame[4] = new InputMap();			
			_inputMapGame[4].MoveManager = new MoveManager();			
			// Map 4 binds every pad's B and Start; Start on pad i calls the handler that passes i
			// to the game manager's OnStart.
			for (int i = 0; i < 4; ++i)
			{
				int gamepad = InputManager.Instance.FindDevice("gamepad" + i);

				// B button
				_inputMapGame[4].BindMove(gamepad, (int)XGamePadDevice.GamePadObjects.B, MoveMapTypes.Button, 1);

				switch (i)
				{
					case 0:
						_inputMapGame[4].BindCommand(gamepad, (int)XGamePadDevice.GamePadObjects.Start, _HandleOnSpecialStartDown1, _HandleOnSpecialStartUp1);
						break;
					case 1:
						_inputMapGame[4].BindCommand(gamepad, (int)XGamePadDevice.GamePadObjects.Start, _HandleOnSpecialStartDown2, _HandleOnSpecialStartUp2);
						break;
					case 2:
						_inputMapGame[4].BindCommand(gamepad, (int)XGamePadDevice.GamePadObjects.Start, _HandleOnSpecialStartDown3, _HandleOnSpecialStartUp3);
						break;
					case 3:
						_inputMapGame[4].BindCommand(gamepad, (int)XGamePadDevice.GamePadObjects.Start, _HandleOnSpecialStartDown4, _HandleOnSpecialStartUp4);
						break;
				}
			}

			// All five maps are pushed once at startup; the menu map is pushed and popped later by
			// SetFocus and UnsetFocus.
			InputManager.Instance.PushInputMap(_inputMapGame[0]);
			InputManager.Instance.PushInputMap(_inputMapGame[1]);
			InputManager.Instance.PushInputMap(_inputMapGame[2]);
			InputManager.Instance.PushInputMap(_inputMapGame[3]);
			InputManager.Instance.PushInputMap(_inputMapGame[4]);


			// Create an input map for all menu functions
			_inputMapMenu = new InputMap();
			_inputMapMenu.MoveManager = new MoveManager();
			// The menu map merges all four pads: stick, D-pad, B, shoulders and triggers go to
			// shared handlers, while A is bound per pad so each click carries that pad's index 0
			// to 3.
			for (int i = 0; i < 4; ++i)
			{
				int gamepad = InputManager.Instance.FindDevice("gamepad" + i);

				// Left Stick
				_inputMapMenu.BindMove(gamepad, (int)XGamePadDevice.GamePadObjects.LeftThumbX, MoveMapTypes.StickAnalogHorizontal, 0);
				_inputMapMenu.BindMove(gamepad, (int)XGamePadDevice.GamePadObjects.LeftThumbY, MoveMapTypes.StickAnalogVertical, 0);
				
				// Buttons / Dpad
				_inputMapMenu.BindCommand(gamepad, (int)XGamePadDevice.GamePadObjects.Up, _HandleUpDown, _HandleUpUp);
				_inputMapMenu.BindCommand(gamepad, (int)XGamePadDevice.GamePadObjects.Down, _HandleDownDown, _HandleDownUp);
				_inputMapMenu.BindCommand(gamepad, (int)XGamePadDevice.GamePadObjects.Right, _HandleRightDown, _HandleRightUp);
				_inputMapMenu.BindCommand(gamepad, (int)XGamePadDevice.GamePadObjects.Left, _HandleLeftDown, _HandleLeftUp);

				switch (i)
				{
					case 0:
						_inputMapMenu.BindCommand(gamepad, (int)XGamePadDevice.GamePadObjects.A, _HandleOnDown1, _HandleOnUp1);
						break;
					case 1:
						_inputMapMenu.BindCommand(gamepad, (int)XGamePadDevice.GamePadObjects.A, _HandleOnDown2, _HandleOnUp2);
						break;
					case 2:
						_inputMapMenu.BindCommand(gamepad, (int)XGamePadDevice.GamePadObjects.A, _HandleOnDown3, _HandleOnUp3);
						break;
					case 3:
						_inputMapMenu.BindCommand(gamepad, (int)XGamePadDevice.GamePadObjects.A, _HandleOnDown4, _HandleOnUp4);
						break;
				}
				
				_inputMapMenu.BindCommand(gamepad, (int)XGamePadDevice.GamePadObjects.B, _HandleOnBackDown, _HandleOnBackUp);

				// Shoulder buttons
				_inputMapMenu.BindCommand(gamepad, (int)XGamePadDevice.GamePadObjects.RightShoulder, _HandleOnSpecialRTDown, _HandleOnSpecialRTUp);
				_inputMapMenu.BindCommand(gamepad, (int)XGamePadDevice.GamePadObjects.LeftShoulder, _HandleOnSpecialLTDown, _HandleOnSpecialLTUp);

				// Triggers
				_inputMapMenu.BindCommand(gamepad, (int)XGamePadDevice.GamePadObjects.RightTrigger, _HandleOnSpecialRTDown, _HandleOnSpecialRTUp);
				_inputMapMenu.BindCommand(gamepad, (int)XGamePadDevice.GamePadObjects.LeftTrigger, _HandleOnSpecialLTDown, _HandleOnSpecialLTUp);
			}
		}

		#region Control Handling
		/// <summary>
		/// Forwards to the top focused menu and does nothing when none has focus; directions use y
		/// = 1 for up and x = 1 for right.
		/// </summary>
		protected void _HandleMenuMove(int x, int y, bool value)
		{
			if (_focusMenu.Count > 0)
			{
				_focusMenu[_focusMenu.Count - 1].OnMove(x, y, value);
			}
		}

		// Menu
		protected void _HandleUpDown()
		{
			_HandleMenuMove(0, 1, true);
		}

		protected void _HandleUpUp()
		{
			_HandleMenuMove(0, 1, false);
		}

		protected void _HandleDownDown()
		{
			_HandleMenuMove(0, -1, true);
		}

		protected void _HandleDownUp()
		{
			_HandleMenuMove(0, -1, false);
		}

		protected void _HandleRightDown()
		{
			_HandleMenuMove(1, 0, true);
		}

		protected void _HandleRightUp()
		{
			_HandleMenuMove(1, 0, false);
		}

		protected void _HandleLeftDown()
		{
			_HandleMenuMove(-1, 0, true);
		}

		protected void _HandleLeftUp()
		{
			_HandleMenuMove(-1, 0, false);
		}

		/// <summary>
		/// ctrl is the pad index fixed by which _HandleOnDown/_HandleOnUp pair was bound to that
		/// pad's A button.
		/// </summary>
		protected void _HandleMenuClick(int ctrl, bool value)
		{
			if (_focusMenu.Count > 0)
			{
				_focusMenu[_focusMenu.Count - 1].OnClick(ctrl, value);
			}
		}

		protected void _HandleOnDown1()
		{
			_HandleMenuClick(0, true);
		}

		protected void _HandleOnUp1()
		{
			_HandleMenuClick(0, false);
		}

		protected void _HandleOnDown2()
		{
			_HandleMenuClick(1, true);
		}

		protected void _HandleOnUp2()
		{
			_HandleMenuClick(1, false);
		}

		protected void _HandleOnDown3()
		{
			_HandleMenuClick(2, true);
		}

		protected void _HandleOnUp3()
		{
			_HandleMenuClick(2, false);
		}

		protected void _HandleOnDown4()
		{
			_HandleMenuClick(3, true);
		}

		protected void _HandleOnUp4()
		{
			_HandleMenuClick(3, false);
		}

		protected void _HandleMenuBackClick(bool value)
		{
			if (_focusMenu.Count > 0)
			{
				_focusMenu[_focusMenu.Count - 1].OnBackClick(value);
			}
		}

		protected void _HandleOnBackDown()
		{
			_HandleMenuBackClick(true);
		}

		protected void _HandleOnBackUp()
		{
			_HandleMenuBackClick(false);
		}

		/// <summary>
		/// Forwards to the top focused menu's OnSpecialClick; shoulder and trigger presses both
		/// arrive here as LT or RT.
		/// </summary>
		protected void _HandleSpecialButton(SpecialButton button, int ctrl, bool value)
		{
			if (_focusMenu.Count > 0)
			{
				_focusMenu[_focusMenu.Count - 1].OnSpecialClick(button, value);
			}
		}

		protected void _HandleOnSpecialStartDown()
		{
			_HandleSpecialButton(SpecialButton.Start, 0, true);		
		}

		protected void _HandleOnSpecialStartUp()
		{
			_HandleSpecialButton(SpecialButton.Start, 0, false);		
		}

		protected void _HandleOnSpecialLTDown()
		{
			_HandleSpecialButton(SpecialButton.LT, 0, true);		
		}

		protected void _HandleOnSpecialLTUp()
		{
			_HandleSpecialButton(SpecialButton.LT, 0, false);		
		}

		protected void _HandleOnSpecialRTDown()
		{
			_HandleSpecialButton(SpecialButton.RT, 0, true);		
		}

		protected void _HandleOnSpecialRTUp()
		{
			_HandleSpecialButton(SpecialButton.RT, 0, false);		
		}

		/// <summary>
		/// Routes pad 0's Start from the game-level map to the game manager with its pad index, and
		/// is ignored when GameManager.Instance is null.
		/// </summary>
		protected void _HandleOnSpecialStartDown1()
		{
			if (GameManager.Instance != null)
			{
				GameManager.Instance.OnStart(0, true);
			}
		}

		protected void _HandleOnSpecialStartUp1()
		{
			if (GameManager.Instance != null)
			{
				GameManager.Instance.OnStart(0, false);
			}
		}

		protected void _HandleOnSpecialStartDown2()
		{
			if (GameManager.Instance != null)
			{
				GameManager.Instance.OnStart(1, true);
			}
		}

		protected void _HandleOnSpecialStartUp2()
		{
			if (GameManager.Instance != null)
			{
				GameManager.Instance.OnStart(1, false);
			}
		}

		protected void _HandleOnSpecialStartDown3()
		{
			if (GameManager.Instance != null)
			{
				GameManager.Instance.OnStart(2, true);
			}
		}

		protected void _HandleOnSpecialStartUp3()
		{
			if (GameManager.Instance != null)
			{
				GameManager.Instance.OnStart(2, false);
			}
		}

		protected void _HandleOnSpecialStartDown4()
		{
			if (GameManager.Instance != null)
			{
				GameManager.Instance.OnStart(3, true);
			}
		}

		protected void _HandleOnSpecialStartUp4()
		{
			if (GameManager.Instance != null)
			{
				GameManager.Instance.OnStart(3, false);
			}
		}
		#endregion
	}

}
