// Stand-in for the engine's resources (GarageGames.Torque.Core): a handle made at once whose
// content is made when first read. Textures are blank placeholders that are never loaded, so their
// handles hold nothing.
using System;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace GarageGames.Torque.Core
{
	public class Resource<T> where T : class
	{
		readonly Func<T> _load;
		T _instance;

		internal Resource(Func<T> load) { _load = load; }

		public T Instance
		{
			get
			{
				if (_instance == null && _load != null)
					_instance = _load();
				return _instance;
			}
		}
	}

	public class ResourceManager
	{
		static readonly ResourceManager _instance = new ResourceManager();

		public static ResourceManager Instance { get { return _instance; } }

		public ContentManager GlobalContentManager { get; set; }

		public void PushContentManager(ContentManager content) { }

		public Resource<Texture> LoadTexture(string path) { return new Resource<Texture>(null); }
	}
}
