// Stand-in for the engine's game class (GarageGames.Torque.GameUtil.TorqueGame): a MonoGame Game
// that makes the graphics device, the canvas with its "DefaultSceneView", and the engine's clocks
// and schedule, and each frame feeds the virtual pad, reads input, ticks and fires what is due.
// It draws nothing but a cleared screen.
using System;
using GarageGames.Torque.Core;
using GarageGames.Torque.GUI;
using GarageGames.Torque.Platform;
using GarageGames.Torque.Sim;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GarageGames.Torque.GameUtil
{
	public class TorqueGame : Microsoft.Xna.Framework.Game
	{
		static TorqueGame _instance;
		readonly GraphicsDeviceManager _graphics;
		readonly TorqueEngineComponent _engine = new TorqueEngineComponent();
		double _realTimeMS;

		public TorqueGame()
		{
			_instance = this;
			_graphics = new GraphicsDeviceManager(this);
			_graphics.PreferredBackBufferWidth = 1280;
			_graphics.PreferredBackBufferHeight = 720;
		}

		internal static TorqueGame Instance { get { return _instance; } }

		public TorqueEngineComponent Engine { get { return _engine; } }

		protected override void BeginRun()
		{
			base.BeginRun();
			VirtualGamePad.Attach(1);
			new GUICanvas(new Vector2(_graphics.PreferredBackBufferWidth, _graphics.PreferredBackBufferHeight));
		}

		protected override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
			float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;
			_realTimeMS += gameTime.ElapsedGameTime.TotalMilliseconds;
			_engine.TorqueTime += dt * 1000.0f;
			VirtualGamePad.FeedKeyboard(Keyboard.GetState());
			InputManager.Instance.Poll();
			ProcessList.Instance.Advance(dt);
			_engine.RealTimeSchedule.Advance(_realTimeMS);
		}

		protected override void Draw(GameTime gameTime)
		{
			GraphicsDevice.Clear(Color.Black);
			base.Draw(gameTime);
		}
	}
}
