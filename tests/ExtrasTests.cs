using System;
using System.Collections.Generic;
using System.Linq;
using GarageGames.Torque.Core;
using GarageGames.Torque.Materials;
using GarageGames.Torque.Platform;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T3D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using NsMinigolf;
using Xunit;
using Game = NsMinigolf.Game;

namespace Minigolf.Tests
{
    /// <summary>
    /// The extras of a hole in play, on the tests' holes 7 (camera triggers), 8 (moving obstacles)
    /// and 9 (sounds and looks) of Golden Hills and hole 1 of the tutorial: fixed cameras, paths,
    /// ambience, hints, the pause menu and the visual parts.
    /// </summary>
    [Collection("Game")]
    public class ExtrasTests
    {
        const int CameraHole = 6, MoverHole = 7, ExtrasHole = 8;

        static TorqueObject Obj(string name)
        {
            return TorqueObjectDatabase.Instance.FindObject<TorqueObject>(name);
        }

        static T3DSceneComponent Scene(TorqueObject obj)
        {
            return obj.Components.FindComponent<T3DSceneComponent>();
        }

        static Vector3 Camera()
        {
            return Game.Instance.LevelCamera.PositionOffset;
        }

        /// <summary>
        /// Objects that carry particle effects: the emitter nodes of the effects.
        /// </summary>
        static List<TorqueObject> EmitterNodes()
        {
            return TorqueObjectDatabase.Instance.FindObjects<TorqueObject>()
                .Where(o => o.Components.FindComponent<T3DParticleEffectComponent>() != null && !o.Name.StartsWith("GolfBall"))
                .ToList();
        }

        static void AssertNear(Vector3 expected, Vector3 actual, float tolerance = 0.001f)
        {
            Assert.True(Vector3.Distance(expected, actual) < tolerance, "Expected " + expected + ", was " + actual);
        }

        #region One test per job

        [Fact]
        public void CameraTriggersSwitchToTheFixedViewsAsTheBallRollsPast()
        {
            BallModeComponent ball = GameDriver.Aiming(CameraHole);
            ViewModeComponent vm = GameDriver.Run(() => ViewModeComponent.Find());
            List<Vector3> fixedViews = vm.FixedPositions;

            GameDriver.Putt(ball, 0.45f);
            GameDriver.WaitUntil(() => ball.Mode == GolfBallMode.RollingMode);
            // The views the camera shows until the next turn, a fixed one by the camera it stands at.
            List<string> views = new List<string>();
            DateTime end = DateTime.Now.AddSeconds(20);
            bool aiming = false;
            while (!aiming)
            {
                Assert.True(DateTime.Now < end, "The ball did not stop: " + string.Join(" ", views));
                string view = GameDriver.Run(() =>
                {
                    aiming = ball.Mode == GolfBallMode.AimMode;
                    if (vm.ViewMode != CameraViewMode.FixedViewMode)
                        return vm.ViewMode.ToString();
                    int index = fixedViews.FindIndex(p => Vector3.Distance(p, Camera()) < 0.001f);
                    return index < 0 ? null : "Fixed" + index;
                });
                if (view != null && (views.Count == 0 || views[views.Count - 1] != view))
                    views.Add(view);
            }

            Assert.Equal(new[] { "RollingViewMode", "Fixed0", "Fixed1", "RollingViewMode", "PuttViewMode" }, views);
            Assert.True(GameDriver.Run(() => GameDriver.Physics(ball).Position.Y) > 14.5f);
            Assert.False(GameDriver.Run(() => Obj("SetView").Components.FindComponent<TriggerComponent>().Primed));
            Assert.False(GameDriver.Run(() => vm.IsPrimed(0)));
            GameDriver.EndCourse();
        }

        [Fact]
        public void MovingObstaclesFollowTheirPathsAndAPlatformCarriesTheBall()
        {
            BallModeComponent ball = GameDriver.Aiming(MoverHole);
            TorqueObject platform = GameDriver.Run(() => Obj("Platform"));
            PathComponent path = platform.Components.FindComponent<PathComponent>();
            T3DSceneComponent spinner = GameDriver.Run(() => Scene(Obj("Spinner")));

            // The platform slides from x -1 to 1 in 2 s and back; the spinner turns pi/2 a second.
            Quaternion turn0 = Quaternion.Identity;
            float time0 = GameDriver.Run(() => { turn0 = spinner.Rotation; return ProcessList.Instance.CurrentTimeMS; });
            GameDriver.Frames(30);
            GameDriver.Run(() =>
            {
                float progress = path.Progress % 4.0f;
                float x = progress < 2.0f ? -1.0f + progress : 3.0f - progress;
                AssertNear(new Vector3(x, 8, 0.3f), Scene(platform).Position);
                Quaternion turned = spinner.Rotation * Quaternion.Conjugate(turn0);
                float elapsed = (ProcessList.Instance.CurrentTimeMS - time0) / 1000.0f;
                Assert.InRange(2.0f * (float)Math.Acos(Math.Abs(turned.W)), elapsed * MathHelper.PiOver2 - 0.001f, elapsed * MathHelper.PiOver2 + 0.001f);
                Assert.True(turned.Z * turned.W > 0);
            });

            // A ball resting on the platform at the start of its run goes along with it.
            SpherePhysicsComponent physics = GameDriver.Run(() =>
            {
                PathManager.Instance.SetTime(0.0);
                SpherePhysicsComponent p = GameDriver.Physics(ball);
                p.Position = Scene(platform).Position + new Vector3(0, 0, p.Radius);
                return p;
            });
            GameDriver.WaitUntil(() => path.Progress >= 1.0f);
            GameDriver.Run(() =>
            {
                Assert.True(physics.Position.X > -0.2f, "The ball stayed at " + physics.Position);
                Assert.True(path.Progress < 1.1f);
                Assert.InRange(physics.Position.X - Scene(platform).Position.X, -0.2f, 0.2f);
                Assert.InRange(physics.Position.Z, 0.49f, 0.51f);
                AssertNear(path.GetVelocity(physics.Position), physics.Velocity, 0.05f);
            });
            GameDriver.EndCourse();
        }

        [Fact]
        public void HolesPlayTheAmbienceOfTheirStyleAndAnEmitterSoundsByItsDistance()
        {
            // Golden Hills: no looping sound, a random one planned; the brook sounds by its distance
            // from the camera.
            GameDriver.LoadHole(ExtrasHole, 1, GameMode.Normal, 1);
            AudioEmitterComponent brook = GameDriver.Run(() => Obj("Brook").Components.FindComponent<AudioEmitterComponent>());
            Cue cue = brook.AudioCue;
            GameDriver.Frames(2);
            GameDriver.Run(() =>
            {
                Assert.Null(MenuTests.Field<Cue>(GameManager.Instance, "_ambLoopSound"));
                Assert.NotEqual(-1, MenuTests.Field<int>(GameManager.Instance, "_ambSchId"));
                Assert.Equal("Ambient Waves", cue.Name);
                float distance = (Camera() - new Vector3(4, 10, 0)).Length();
                Assert.Equal(distance / 40.0f * 100.0f, cue.GetVariable("DistancePercent"), 3);
                Assert.Equal(0.5f, cue.GetVariable("Volume"));
            });
            GameDriver.Run(() => Game.Instance.EndHole());
            Assert.True(cue.IsDisposed);
            Assert.Equal(-1, GameDriver.Run(() => MenuTests.Field<int>(GameManager.Instance, "_ambSchId")));

            // The tutorial's snowy fields: the cold wind loops, nothing random.
            GameDriver.LoadHole(0, 1, GameMode.Normal, 0);
            Cue wind = GameDriver.Run(() => MenuTests.Field<Cue>(GameManager.Instance, "_ambLoopSound"));
            Assert.Equal("Ambient Cold Wind", wind.Name);
            Assert.Equal(-1, GameDriver.Run(() => MenuTests.Field<int>(GameManager.Instance, "_ambSchId")));
            GameDriver.EndCourse();
            Assert.True(wind.IsDisposed);
        }

        [Fact]
        public void OnTheTutorialHintsHoldTheBallUntilTheyAreClosed()
        {
            // As in a game that has not shown them yet.
            HintReference[] hints = { HintReference.PositionBall, HintReference.AimingPutting, HintReference.InGameOptions };
            GameDriver.Run(() =>
            {
                foreach (HintReference hint in hints)
                    GameData.HelpfulHintList[(int)hint].wasUsed = false;
            });
            BallModeComponent ball = GameDriver.BeginHole(0, 1, GameMode.Normal, 0);
            T3DSceneComponent scene = GameDriver.Run(() => Scene(ball.Owner));

            // Positioning: the stick does not move the ball while the hint is up.
            Assert.IsType<HelpfulHintDlg>(GameDriver.FocusMenu());
            Assert.True(GameData.HelpfulHintList[(int)HintReference.PositionBall].wasUsed);
            GameDriver.Push(1, 0);
            Assert.Equal(0.0f, GameDriver.Run(() => scene.Position.X));
            GameDriver.Press(Buttons.A);
            Assert.Null(GameDriver.FocusMenu());
            GameDriver.Push(1, 0);
            Assert.True(GameDriver.Run(() => scene.Position.X) > 0.3f);

            // Aiming and putting: the stick does not aim while the hint is up.
            GameDriver.Press(Buttons.A);
            Assert.Equal(GolfBallMode.AimMode, GameDriver.Run(() => ball.Mode));
            Assert.IsType<HelpfulHintDlg>(GameDriver.FocusMenu());
            Assert.True(GameData.HelpfulHintList[(int)HintReference.AimingPutting].wasUsed);
            float aim = GameDriver.Run(() => ball.AimX);
            GameDriver.Push(1, 0);
            Assert.Equal(aim, GameDriver.Run(() => ball.AimX));
            GameDriver.Press(Buttons.A);
            GameDriver.Push(1, 0);
            Assert.NotEqual(aim, GameDriver.Run(() => ball.AimX));

            // After three putts the options hint comes, and the ball waits for it too.
            for (int putt = 1; putt <= 3; putt++)
            {
                Assert.Null(GameDriver.FocusMenu());
                GameDriver.Putt(ball, 0.1f);
                GameDriver.WaitUntil(() => ball.Mode == GolfBallMode.RollingMode);
                GameDriver.WaitUntil(() => ball.Mode == GolfBallMode.AimMode);
            }
            GameDriver.WaitUntil(() => GameDriver.FocusMenu() is HelpfulHintDlg);
            Assert.True(GameData.HelpfulHintList[(int)HintReference.InGameOptions].wasUsed);
            aim = GameDriver.Run(() => ball.AimX);
            GameDriver.Push(1, 0);
            Assert.Equal(aim, GameDriver.Run(() => ball.AimX));
            GameDriver.Press(Buttons.A);
            Assert.Null(GameDriver.FocusMenu());
            GameDriver.Push(1, 0);
            Assert.NotEqual(aim, GameDriver.Run(() => ball.AimX));
            GameDriver.EndCourse();
        }

        [Fact]
        public void ThePauseMenuShowsTheFlybyAndTheOverviewZoomsAndExits()
        {
            BallModeComponent ball = GameDriver.Aiming(CameraHole);
            ViewModeComponent vm = GameDriver.Run(() => ViewModeComponent.Find());
            GameDriver.Push(-1, 0);
            float aim = GameDriver.Run(() => ball.AimX);
            Assert.NotEqual(0.0f, aim);
            Vector3 puttView = GameDriver.Run(() => Camera());
            Func<bool> hud = () => MenuTests.Field<bool>(GameManager.Instance.GameplayScreen, "_visible");

            // Flyby (the first tile): the camera leaves the ball until A, then the putt goes on,
            // aimed as the player aimed it.
            GameDriver.Press(Buttons.B);
            GameDriver.Press(Buttons.A);
            Assert.Equal(CameraViewMode.FlybyViewMode, GameDriver.Run(() => vm.ViewMode));
            Assert.Equal(GolfBallMode.CameraMode, GameDriver.Run(() => ball.Mode));
            Assert.False(GameDriver.Run(hud));
            Assert.True(GameDriver.Run(() => Camera().Z) > 5.0f);
            GameDriver.Press(Buttons.A);
            Assert.Equal(CameraViewMode.PuttViewMode, GameDriver.Run(() => vm.ViewMode));
            Assert.Equal(GolfBallMode.AimMode, GameDriver.Run(() => ball.Mode));
            Assert.Equal(aim, GameDriver.Run(() => ball.AimX));
            Assert.True(GameDriver.Run(hud));
            AssertNear(puttView, GameDriver.Run(() => Camera()));

            // Overview (right of it): high above the hole until A.
            GameDriver.Press(Buttons.B);
            GameDriver.Push(1, 0);
            GameDriver.Press(Buttons.A);
            Assert.Equal(CameraViewMode.OverviewMode, GameDriver.Run(() => vm.ViewMode));
            Assert.Equal(GolfBallMode.CameraMode, GameDriver.Run(() => ball.Mode));
            Assert.True(GameDriver.Run(() => Camera().Z) > 15.0f);
            GameDriver.Press(Buttons.A);
            Assert.Equal(GolfBallMode.AimMode, GameDriver.Run(() => ball.Mode));
            AssertNear(puttView, GameDriver.Run(() => Camera()));

            // Zoom out (below the flyby) and zoom in (right of that) move the putt view's camera.
            Vector3 ballPosition = GameDriver.Run(() => GameDriver.Physics(ball).Position);
            float near = Vector3.Distance(puttView, ballPosition);
            GameDriver.Press(Buttons.B);
            GameDriver.Push(0, -1);
            GameDriver.Press(Buttons.A);
            Assert.IsType<InGameMenu>(GameDriver.FocusMenu());
            Assert.True(GameDriver.Run(() => Vector3.Distance(Camera(), ballPosition)) > near + 1.0f);
            GameDriver.Push(1, 0);
            GameDriver.Press(Buttons.A);
            Assert.Equal(near, GameDriver.Run(() => Vector3.Distance(Camera(), ballPosition)), 3);

            // Exit (bottom left) ends the course at the main menu.
            GameDriver.Push(0, -1);
            GameDriver.Push(-1, 0);
            GameDriver.Press(Buttons.A);
            Assert.IsType<SetupMainScreen>(GameDriver.FocusMenu());
            Assert.Null(GameDriver.Run(() => GameManager.Instance));
            Assert.False(GameDriver.Run(() => ball.Owner.IsRegistered));
        }

        [Fact]
        public void BallSkinGhostEffectsBillboardsFadesAndMaterialsDoTheirWork()
        {
            BallModeComponent ball = GameDriver.Aiming(ExtrasHole);
            GhostComponent ghost = ball.Owner.Components.FindComponent<GhostComponent>();
            T3DSceneComponent ghostScene = MenuTests.Field<T3DSceneComponent>(ghost, "_ghostScene");
            GameDriver.Run(() =>
            {
                // The skin renames the ball's material; the ghost wears a see-through copy of it.
                Assert.Equal("red", ball.Owner.Components.FindComponent<T3DTSRenderComponent>().Shape.MaterialList[0].Name);
                Assert.Equal("red_xxghost", ghostScene.Owner.Components.FindComponent<T3DTSRenderComponent>().Shape.MaterialList[0].Name);
                ReflectionMaterial skin = (ReflectionMaterial)MaterialManager.Lookup("data\\shapes\\balls\\red");
                ReflectionMaterial ghostSkin = (ReflectionMaterial)MaterialManager.Lookup("data\\shapes\\balls\\red_xxghost");
                Assert.Equal(1.0f, skin.Opacity);
                Assert.Equal(0.2f, ghostSkin.Opacity);
                Assert.True(ghostSkin.IsTranslucent && ghostSkin.IsInverseDepth);
                Assert.Equal(skin.TextureFilename, ghostSkin.TextureFilename);
                Assert.IsType<GlowMaterial>(MaterialManager.Lookup("data\\shapes\\holes\\glow"));
                Assert.IsType<DistortMaterial>(MaterialManager.Lookup("data\\shapes\\holes\\lava"));
                Assert.IsType<MonochromeMaterial>(MaterialManager.Lookup("data\\shapes\\holes\\stone"));

                // Mappings chained on one shape, golfball to red then red to blue, keep the first
                // skin through later refreshes; a copy of them wears its own and leaves this one.
                Func<SkinComponent, T3DTSRenderComponent> wear = skins =>
                {
                    TorqueObject obj = new TorqueObject();
                    T3DSceneComponent scene = new T3DSceneComponent();
                    scene.SceneGroup = "Skinned" + obj.GetHashCode();
                    obj.Components.AddComponent(scene);
                    T3DTSRenderComponent ts = new T3DTSRenderComponent();
                    ts.SceneGroupName = scene.SceneGroup;
                    ts.ShapeName = @"data\shapes\balls\golfball.dts";
                    obj.Components.AddComponent(ts);
                    obj.Components.AddComponent(skins);
                    TorqueObjectDatabase.Instance.Register(obj);
                    return ts;
                };
                SkinComponent chained = new SkinComponent();
                chained.SetSkinMap("golfball", "red");
                chained.SetSkinMap("red", "blue");
                T3DTSRenderComponent first = wear(chained);
                chained.SetSkinMap("golfball", "red");
                Assert.Equal("red", first.Shape.MaterialList[0].Name);
                SkinComponent copy = new SkinComponent();
                chained.CopyTo(copy);
                T3DTSRenderComponent second = wear(copy);
                Assert.Equal("red", second.Shape.MaterialList[0].Name);
                Assert.Equal("red", first.Shape.MaterialList[0].Name);
                TorqueObjectDatabase.Instance.Unregister(first.Owner);
                TorqueObjectDatabase.Instance.Unregister(second.Owner);

                // An effect aimed straight down, or up by a short vector, points its Z axis that way.
                foreach (Vector3 axis in new[] { -Vector3.UnitZ, 0.5f * Vector3.UnitZ })
                    AssertNear(Vector3.Normalize(axis), Vector3.Transform(Vector3.Backward, ParticleHelper.CalcAxisQuaternion(axis)));
                Assert.Equal(new Vector4(0, 0, 1, 0), new Quaternion(0, 0, 0, -1).ToAngAxis());
            });

            // The sign faces the camera; the tree fades from 12 units away to 4.
            Action looks = () => GameDriver.Run(() =>
            {
                Vector3 toCamera = Camera() - Scene(Obj("Sign")).Position;
                toCamera.Z = 0;
                AssertNear(Vector3.Normalize(toCamera), Vector3.Transform(Vector3.UnitY, Scene(Obj("Sign")).Rotation));
                Vector3 fromTree = Camera() - Scene(Obj("Tree")).Position;
                fromTree.Z = 0;
                float opacity = MathHelper.Clamp((fromTree.Length() - 4.0f) / 8.0f, 0.0f, 1.0f);
                Assert.Equal(opacity, ((SimpleMaterial)MaterialManager.Lookup("data\\shapes\\scenery\\tree")).Opacity, 4);
            });
            looks();

            // A putt leaves a burst at the ball and a trail behind it while it is fast; the ghost
            // follows the ball; the effects leave when they are done.
            Vector3 start = GameDriver.Run(() => GameDriver.Physics(ball).Position);
            GameDriver.Putt(ball, 0.45f);
            GameDriver.WaitUntil(() => ball.Mode == GolfBallMode.RollingMode);
            GameDriver.Frames(5);
            List<TorqueObject> nodes = GameDriver.Run(() => EmitterNodes());
            GameDriver.Run(() =>
            {
                Vector3 position = GameDriver.Physics(ball).Position;
                Assert.Contains(nodes, n => Vector3.Distance(Scene(n).Position, start + new Vector3(0, 0, 0.4f)) < 0.001f);
                Assert.Contains(nodes, n => Vector3.Distance(Scene(n).Position, position) < GameDriver.Physics(ball).Radius);
                AssertNear(position, ghostScene.Position);
            });
            looks();
            GameDriver.WaitUntil(() => ball.Mode == GolfBallMode.AimMode);
            GameDriver.WaitUntil(() => EmitterNodes().Count == 0, 3000);
            Assert.DoesNotContain(nodes, n => n.IsRegistered);
            looks();
            GameDriver.EndCourse();
        }

        #endregion

        #region The rules the jobs rest on

        [Fact]
        public void FixedViewsFollowThePrimingRules()
        {
            GameDriver.Aiming(CameraHole);
            GameDriver.Run(() =>
            {
                GameManager gm = GameManager.Instance;
                ViewModeComponent vm = ViewModeComponent.Find();

                // Holding a view needs it primed; priming one may need another primed first.
                gm.OnBallSetFixed(null, null, "0 1");
                Assert.Equal(CameraViewMode.PuttViewMode, vm.ViewMode);
                gm.OnBallPrimeCameraIfPrimed(null, null, "1 0");
                Assert.False(vm.IsPrimed(0));
                gm.OnBallPrimeCamera(null, null, "1");
                gm.OnBallPrimeCameraIfPrimed(null, null, "1 0");
                Assert.True(vm.IsPrimed(0));
                gm.OnBallUnprimeCamera(null, null, "1");
                Assert.False(vm.IsPrimed(1));

                // Holding uses the priming up. Letting go of a view not shown or forcing one the
                // hole lacks changes nothing; forcing shows a view unprimed; letting go of the view
                // shown goes back to rolling.
                Func<int> shown = () => vm.ViewMode == CameraViewMode.FixedViewMode ? MenuTests.Field<int>(vm, "_fixedIndex") : -1;
                gm.OnBallSetFixed(null, null, "0 1");
                Assert.Equal(0, shown());
                Assert.False(vm.IsPrimed(0));
                gm.OnBallSetFixed(null, null, "1 1");
                gm.OnBallForceFixed(null, null, "2 0");
                Assert.Equal(0, shown());
                gm.OnBallForceFixed(null, null, "1 0");
                gm.OnBallSetFixed(null, null, "0 0");
                Assert.Equal(1, shown());
                gm.OnBallForceFixed(null, null, "1 1");
                Assert.Equal(CameraViewMode.RollingViewMode, vm.ViewMode);
            });
            GameDriver.EndCourse();
        }

        [Fact]
        public void PathsPlaceTheirObjectsByTheTimeOnThem()
        {
            GameDriver.LoadHole(MoverHole, 1, GameMode.Normal, 1);
            GameDriver.Run(() =>
            {
                Func<string, Vector3> at = name => Scene(Obj(name)).Position;
                Action<double> time = t => PathManager.Instance.SetTime(t);

                // Linear, looping: out in 2 s, back in 2 s, again.
                time(0.5); AssertNear(new Vector3(-0.5f, 8, 0.3f), at("Platform"));
                time(3.0); AssertNear(new Vector3(0, 8, 0.3f), at("Platform"));
                time(4.5); AssertNear(new Vector3(-0.5f, 8, 0.3f), at("Platform"));

                // Not looping, half a second ahead: eased up, a Catmull-Rom curve turning the gate
                // (its turn is blended straight), a straight segment, then it stays at the end.
                time(0.0); AssertNear(new Vector3(0, 20, 1), at("Gate"));
                time(2.0); AssertNear(new Vector3(1.453125f, 21.734375f, 2.1875f), at("Gate"));
                Quaternion turn = Quaternion.CreateFromAxisAngle(Vector3.UnitZ, MathHelper.ToRadians(-67.5f));
                Assert.True(Math.Abs(Quaternion.Dot(turn, Scene(Obj("Gate")).Rotation)) > 0.99999f);
                time(3.0); AssertNear(new Vector3(3, 21, 1), at("Gate"));
                time(3.7); AssertNear(new Vector3(4, 20, 0), at("Gate"));
                time(9.0); AssertNear(new Vector3(4, 20, 0), at("Gate"));

                // A Hermite curve passes its nodes at their times and starts again after the last.
                time(0.0); AssertNear(new Vector3(-4, 24, 1), at("Glider"));
                time(1.0); AssertNear(new Vector3(0, 26, 1), at("Glider"));
                time(3.999); AssertNear(new Vector3(4, 24, 1), at("Glider"), 0.02f);
                time(5.0); AssertNear(new Vector3(0, 26, 1), at("Glider"));
                time(1.5);
            });

            // Velocities, as the ball's physics takes them: the platform's along its path, the
            // gate's turning clockwise seen from above at 45 degrees a second.
            GameDriver.Frames(2);
            GameDriver.Run(() =>
            {
                PathComponent platform = Obj("Platform").Components.FindComponent<PathComponent>();
                PathComponent gate = Obj("Gate").Components.FindComponent<PathComponent>();
                AssertNear(new Vector3(1, 0, 0), platform.GetVelocity(Vector3.Zero), 0.01f);
                AssertNear(new Vector3(0, 0, 45), gate.GetRotVelocity(), 0.1f);
                Vector3 point = gate.Position + Vector3.UnitX;
                AssertNear(new Vector3(0, -MathHelper.PiOver4, 0), gate.GetVelocity(point) - gate.GetVelocity(gate.Position), 0.01f);

                // A pause holds the gate four 1/125 s steps back; resumed, it goes on from there.
                float progress = gate.Progress;
                gate.SetPaused(true);
                gate.SetPaused(false);
                Assert.InRange(gate.Progress, progress - 0.033f, progress - 0.031f);

                // A path added by the thread that ticks, between the two phases, does not wait
                // for itself.
                PathManager paths = PathManager.Instance;
                System.Threading.Thread ticker = new System.Threading.Thread(() =>
                {
                    paths.PreProcessTick(0.008f);
                    paths.AddPathObject(gate);
                    paths.PathComponentList.Remove(gate);
                    paths.PostProcessTick(0.008f);
                });
                ticker.IsBackground = true;
                ticker.Start();
                Assert.True(ticker.Join(2000), "AddPathObject waited for its own tick");
            });
            GameDriver.EndCourse();

            // A manager disposed after a newer one was made leaves the newer one in place.
            GameDriver.Run(() =>
            {
                PathManager older = new PathManager();
                PathManager newer = new PathManager();
                older.Dispose();
                Assert.Same(newer, PathManager.Instance);
                newer.Dispose();
                Assert.Null(PathManager.Instance);
            });
        }

        [Fact]
        public void ZoomStopsAtTheNearestAndFarthestCameras()
        {
            BallModeComponent ball = GameDriver.Aiming(CameraHole);
            Vector3 ballPosition = GameDriver.Run(() => GameDriver.Physics(ball).Position);
            GameDriver.Press(Buttons.B);
            GameDriver.Push(0, -1);

            List<float> distances = new List<float>();
            List<int> zooms = new List<int>();
            for (int i = 0; i < 6; i++)
            {
                if (i == 3)
                    GameDriver.Push(1, 0);
                GameDriver.Press(Buttons.A);
                zooms.Add(GameDriver.Run(() => ViewModeComponent.Find().CameraDistanceIndex));
                distances.Add(GameDriver.Run(() => Vector3.Distance(Camera(), ballPosition)));
            }

            Assert.Equal(new[] { 2, 3, 3, 2, 1, 0 }, zooms);
            Assert.True(distances[0] < distances[1]);
            Assert.Equal(distances[1], distances[2]);
            Assert.True(distances[3] > distances[4] && distances[4] > distances[5]);
            GameDriver.Press(Buttons.A);
            Assert.Equal(0, GameDriver.Run(() => ViewModeComponent.Find().CameraDistanceIndex));
            GameDriver.Press(Buttons.B);
            Assert.Null(GameDriver.FocusMenu());
            GameDriver.EndCourse();
        }

        [Fact]
        public void TheGhostHidesWithItsBallOutOfBoundsAndComesBackWithIt()
        {
            BallModeComponent ball = GameDriver.Aiming(ExtrasHole);
            T3DSceneComponent ghost = MenuTests.Field<T3DSceneComponent>(ball.Owner.Components.FindComponent<GhostComponent>(), "_ghostScene");
            T3DSceneComponent scene = GameDriver.Run(() => Scene(ball.Owner));
            GameDriver.Run(() => ball.AimX = 0.3f);

            GameDriver.Putt(ball, 1.0f);
            GameDriver.WaitUntil(() => !scene.Visible);
            GameDriver.Frames(2);
            Assert.False(GameDriver.Run(() => ghost.Visible));
            GameDriver.WaitUntil(() => ball.Mode == GolfBallMode.AimMode);
            GameDriver.Frames(2);

            Assert.True(GameDriver.Run(() => scene.Visible));
            Assert.True(GameDriver.Run(() => ghost.Visible));
            AssertNear(GameDriver.Run(() => scene.Position), GameDriver.Run(() => ghost.Position));
            GameDriver.EndCourse();
        }

        #endregion
    }
}
