// Stand-in for the engine's core (GarageGames.Torque.Core): objects, components, folders, object
// types and the object database. Registration, name lookup and component life cycle are real; the
// database is shared by the main thread and the loader threads, so its tables are locked briefly and
// never while game code runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace GarageGames.Torque.Core
{
	/// <summary>
	/// Root of every named engine thing: objects and components alike.
	/// </summary>
	public class TorqueBase
	{
		public virtual string Name { get; set; }
	}

	/// <summary>
	/// A named bit set; the database hands out one bit per type name.
	/// </summary>
	public struct TorqueObjectType
	{
		ulong _bits;

		public TorqueObjectType(ulong bits) { _bits = bits; }

		public static TorqueObjectType AllObjects { get { return new TorqueObjectType(ulong.MaxValue); } }

		public static TorqueObjectType operator +(TorqueObjectType a, TorqueObjectType b)
		{
			return new TorqueObjectType(a._bits | b._bits);
		}

		public bool Test(TorqueObjectType mask) { return (_bits & mask._bits) != 0; }
	}

	/// <summary>
	/// An object of the game world or the GUI: holds components and may sit in a folder.
	/// </summary>
	public class TorqueObject : TorqueBase
	{
		static int _nextId;
		readonly int _id = Interlocked.Increment(ref _nextId);
		TorqueObject _folder;
		TorqueComponentContainer _components;

		public TorqueObject()
		{
			_components = new TorqueComponentContainer(this);
			ObjectType = new TorqueObjectType(1);
		}

		public string AutoName { get { return "AutoName_" + _id; } }

		public TorqueComponentContainer Components { get { return _components; } }

		public bool IsRegistered { get; internal set; }

		public TorqueObjectType ObjectType { get; set; }

		/// <summary>
		/// The parent: a TorqueFolder or, for GUI controls, the parent control.
		/// </summary>
		public TorqueObject Folder
		{
			get { return _folder; }
			set
			{
				if (_folder == value)
					return;
				if (_folder != null)
					_OnLeaveFolder();
				if (_folder is TorqueFolder)
					(_folder as TorqueFolder).RemoveChild(this);
				_folder = value;
				if (_folder is TorqueFolder)
					(_folder as TorqueFolder).AddChild(this);
				if (_folder != null)
					_OnEnterFolder();
			}
		}

		public bool TestObjectType(TorqueObjectType mask) { return ObjectType.Test(mask); }

		internal virtual void _OnLeaveFolder() { }

		internal virtual void _OnEnterFolder() { }
	}

	/// <summary>
	/// An object that holds other objects in order; enumeration walks a copy, so children may leave
	/// while it runs.
	/// </summary>
	public class TorqueFolder : TorqueObject, IEnumerable<TorqueObject>
	{
		readonly List<TorqueObject> _children = new List<TorqueObject>();

		internal void AddChild(TorqueObject obj) { lock (_children) _children.Add(obj); }

		internal void RemoveChild(TorqueObject obj) { lock (_children) _children.Remove(obj); }

		internal IList<TorqueObject> Children { get { lock (_children) return _children.ToArray(); } }

		public IEnumerator<TorqueObject> GetEnumerator() { return Children.GetEnumerator(); }

		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	/// <summary>
	/// A part of an object. The database calls _OnRegister on each component in the order they were
	/// added, then _PostRegister on each, and _OnUnregister when the object leaves.
	/// </summary>
	public abstract class TorqueComponent : TorqueBase
	{
		public TorqueObject Owner { get; internal set; }

		protected virtual bool _OnRegister(TorqueObject owner)
		{
			Owner = owner;
			return true;
		}

		protected virtual void _PostRegister() { }

		protected virtual void _OnUnregister() { }

		public virtual void CopyTo(TorqueComponent dstComponent_) { }

		/// <summary>
		/// Answers a named interface this component publishes, or null.
		/// </summary>
		internal virtual object _GetInterface(string type, string name) { return null; }

		internal bool Register(TorqueObject owner) { return _OnRegister(owner); }

		internal void PostRegister() { _PostRegister(); }

		internal void Unregister() { _OnUnregister(); }
	}

	/// <summary>
	/// Wraps an interface answer of GetInterface.
	/// </summary>
	public class TorqueInterfaceWrap<T>
	{
		public TorqueInterfaceWrap(T wrap) { Wrap = wrap; }

		public T Wrap { get; private set; }
	}

	/// <summary>
	/// The components of one object, in the order they were added.
	/// </summary>
	public class TorqueComponentContainer
	{
		readonly TorqueObject _owner;
		readonly List<TorqueComponent> _list = new List<TorqueComponent>();

		internal TorqueComponentContainer(TorqueObject owner) { _owner = owner; }

		internal TorqueComponent[] All { get { lock (_list) return _list.ToArray(); } }

		public void AddComponent(TorqueComponent component)
		{
			component.Owner = _owner;
			lock (_list) _list.Add(component);
		}

		/// <summary>
		/// The first component that is a T, registered or not; null when there is none.
		/// </summary>
		public T FindComponent<T>() where T : class
		{
			foreach (TorqueComponent c in All)
				if (c is T)
					return c as T;
			return null;
		}

		public T GetInterface<T>(string type, string name) where T : class
		{
			foreach (TorqueComponent c in All)
			{
				T found = c._GetInterface(type, name) as T;
				if (found != null)
					return found;
			}
			return null;
		}
	}

	/// <summary>
	/// Marks a property that cloning leaves alone.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
	public class TorqueCloneIgnoreAttribute : Attribute { }

	/// <summary>
	/// Marks a non-public property that the scene loader fills.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
	public class TorqueXmlDeserializeIncludeAttribute : Attribute { }

	/// <summary>
	/// All registered objects, in registration order, found by name (objects and their components)
	/// and by type.
	/// </summary>
	public class TorqueObjectDatabase
	{
		static readonly TorqueObjectDatabase _instance = new TorqueObjectDatabase();
		readonly object _lock = new object();
		readonly List<TorqueObject> _objects = new List<TorqueObject>();
		readonly Dictionary<string, ulong> _types = new Dictionary<string, ulong>();

		public static TorqueObjectDatabase Instance { get { return _instance; } }

		/// <summary>
		/// Registers the object and its components; false when it was already registered or any
		/// component refused. Objects registered since the last scene load began are remembered for
		/// unloading.
		/// </summary>
		public bool Register(TorqueObject obj)
		{
			lock (_lock)
			{
				if (obj.IsRegistered)
					return true;
				obj.IsRegistered = true;
				_objects.Add(obj);
			}
			SceneLoader.Track(obj);

			bool ok = true;
			TorqueComponent[] components = obj.Components.All;
			foreach (TorqueComponent c in components)
				ok &= c.Register(obj);
			foreach (TorqueComponent c in components)
				c.PostRegister();
			return ok;
		}

		/// <summary>
		/// Removes the object with its tick and animation callbacks; nothing happens to an object that
		/// is not registered.
		/// </summary>
		public void Unregister(TorqueObject obj)
		{
			if (obj == null)
				return;
			lock (_lock)
			{
				if (!obj.IsRegistered)
					return;
				obj.IsRegistered = false;
				_objects.Remove(obj);
			}
			foreach (TorqueComponent c in obj.Components.All)
				c.Unregister();
			Sim.ProcessList.Instance.RemoveObject(obj);
		}

		public TorqueBase FindObject(string name)
		{
			return FindObject<TorqueBase>(name);
		}

		/// <summary>
		/// The last registered object, or component of a registered object, with this name that is
		/// a T.
		/// </summary>
		public T FindObject<T>(string name) where T : class
		{
			if (name == null)
				return null;
			TorqueObject[] objects;
			lock (_lock)
				objects = _objects.ToArray();
			for (int i = objects.Length - 1; i >= 0; i--)
			{
				if (objects[i].Name == name && objects[i] is T)
					return objects[i] as T;
				foreach (TorqueComponent c in objects[i].Components.All)
					if (c.Name == name && c is T)
						return c as T;
			}
			return null;
		}

		/// <summary>
		/// Registered named objects that are a T, in registration order.
		/// </summary>
		public List<T> FindObjects<T>() where T : class
		{
			List<T> list = new List<T>();
			lock (_lock)
				foreach (TorqueObject obj in _objects)
					if (obj.Name != null && obj is T)
						list.Add(obj as T);
			return list;
		}

		public TorqueObjectType GetObjectType(string name)
		{
			lock (_lock)
			{
				ulong bit;
				if (!_types.TryGetValue(name, out bit))
				{
					bit = 2UL << _types.Count;
					_types[name] = bit;
				}
				return new TorqueObjectType(bit);
			}
		}
	}
}
