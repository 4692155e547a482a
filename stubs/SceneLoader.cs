// Stand-in for the engine's scene loader (GarageGames.Torque.Core): reads a scene file as plain XML
// whose elements are named after the types and members they make. Under the root, each element is
// an object, component, material or other thing to create; a TorqueObject lists its components in
// <Components> and is registered as soon as it is read (one without a Name gets its AutoName, as
// the database lists only named objects); a material is added to the material manager; anything else is only created. Members are public properties and fields, and non-public
// properties marked [TorqueXmlDeserializeInclude], by name or [XmlElement] name; [XmlIgnore] ones
// are skipped. Values: text for numbers, strings and enums, "x y z" for vectors, "r g b a" for
// colours, child elements for lists, arrays and objects. Example:
//   <Scene>
//     <T3DSceneGraph Name="SceneGraph" />
//     <TorqueObject Name="StartPoint">
//       <Components>
//         <T3DSceneComponent><SceneGroup>StartPoint</SceneGroup><Position>0 0 0</Position></T3DSceneComponent>
//       </Components>
//     </TorqueObject>
//   </Scene>
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using System.Xml.Serialization;
using GarageGames.Torque.Materials;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace GarageGames.Torque.Core
{
	public class TorqueSceneData
	{
		readonly List<RenderMaterial> _materials = new List<RenderMaterial>();

		public List<RenderMaterial> Materials { get { return _materials; } }
	}

	/// <summary>
	/// How far the running load is: elements read of elements in the file.
	/// </summary>
	public class TorqueXmlDeserializer
	{
		public int RecurseCurrentCount { get; internal set; }
		public int RecurseTotalCount { get; internal set; }
	}

	public static class SceneLoader
	{
		[ThreadStatic]
		static List<TorqueObject> _registering;
		static List<TorqueObject> _lastScene = new List<TorqueObject>();
		static TorqueXmlDeserializer _deserializer = new TorqueXmlDeserializer { RecurseTotalCount = 1 };
		static Dictionary<string, Type> _types;

		public static TorqueXmlDeserializer Deserializer { get { return _deserializer; } }

		/// <summary>
		/// Reads the scene at path (relative to the content's root, backslashes allowed) and makes
		/// what it names. A scene loaded with preload set is kept for good; otherwise it becomes the
		/// scene that UnloadLastScene removes.
		/// </summary>
		public static TorqueSceneData Load(string path, ContentManager content, bool preload)
		{
			string file = Path.Combine(content.RootDirectory, path.Replace('\\', Path.DirectorySeparatorChar));
			XElement root = XDocument.Load(file).Root;
			TorqueXmlDeserializer progress = new TorqueXmlDeserializer { RecurseTotalCount = System.Math.Max(1, root.Descendants().Count()) };
			_deserializer = progress;
			TorqueSceneData data = new TorqueSceneData();
			List<TorqueObject> registered = new List<TorqueObject>();
			_registering = registered;
			try
			{
				foreach (XElement e in root.Elements())
				{
					progress.RecurseCurrentCount++;
					object made = _Make(_FindType(e.Name.LocalName), e, progress);
					if (made is RenderMaterial)
					{
						RenderMaterial material = made as RenderMaterial;
						MaterialManager.Add(material.NameMapping ?? material.Name, material);
						data.Materials.Add(material);
					}
					else if (made is TorqueObject)
					{
						TorqueObject obj = made as TorqueObject;
						if (obj.Name == null)
							obj.Name = obj.AutoName;
						TorqueObjectDatabase.Instance.Register(obj);
					}
				}
			}
			finally
			{
				_registering = null;
			}
			if (!preload)
				lock (_lastScene)
					_lastScene = registered;
			return data;
		}

		/// <summary>
		/// Unregisters, last first, every object that the last scene's load registered.
		/// </summary>
		public static void UnloadLastScene()
		{
			List<TorqueObject> scene;
			lock (_lastScene)
			{
				scene = _lastScene;
				_lastScene = new List<TorqueObject>();
			}
			for (int i = scene.Count - 1; i >= 0; i--)
				TorqueObjectDatabase.Instance.Unregister(scene[i]);
		}

		/// <summary>
		/// Remembers an object registered by the load running on this thread.
		/// </summary>
		internal static void Track(TorqueObject obj)
		{
			if (_registering != null)
				_registering.Add(obj);
		}

		static Type _FindType(string name)
		{
			lock (typeof(SceneLoader))
			{
				if (_types == null)
				{
					_types = new Dictionary<string, Type>();
					Assembly[] assemblies = { typeof(SceneLoader).Assembly, Assembly.GetEntryAssembly(), _GameAssembly() };
					foreach (Assembly a in assemblies.Where(a => a != null).Distinct())
						foreach (Type t in a.GetTypes())
							if (!t.IsAbstract && !t.IsGenericTypeDefinition && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
								_types[t.Name] = t;
				}
				Type type;
				if (!_types.TryGetValue(name, out type))
					throw new InvalidDataException("Scene names an unknown type: " + name);
				return type;
			}
		}

		/// <summary>
		/// The game's assembly: the one whose Game derives from TorqueGame.
		/// </summary>
		static Assembly _GameAssembly()
		{
			return GameUtil.TorqueGame.Instance == null ? null : GameUtil.TorqueGame.Instance.GetType().Assembly;
		}

		static object _Make(Type type, XElement e, TorqueXmlDeserializer progress)
		{
			object obj = Activator.CreateInstance(type, true);
			XAttribute name = e.Attribute("Name");
			if (name != null)
				(obj as TorqueBase).Name = name.Value;
			foreach (XElement member in e.Elements())
			{
				progress.RecurseCurrentCount++;
				if (member.Name.LocalName == "Components" && obj is TorqueObject)
				{
					foreach (XElement c in member.Elements())
					{
						progress.RecurseCurrentCount++;
						(obj as TorqueObject).Components.AddComponent((TorqueComponent)_Make(_FindType(c.Name.LocalName), c, progress));
					}
					continue;
				}
				_SetMember(obj, member, progress);
			}
			return obj;
		}

		static void _SetMember(object obj, XElement e, TorqueXmlDeserializer progress)
		{
			string name = e.Name.LocalName;
			const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			foreach (Type t in _Hierarchy(obj.GetType()))
			{
				foreach (PropertyInfo p in t.GetProperties(all | BindingFlags.DeclaredOnly))
				{
					if (!_Named(p, name) || !p.CanWrite || p.IsDefined(typeof(XmlIgnoreAttribute), true))
						continue;
					if (!p.GetSetMethod(true).IsPublic && !p.IsDefined(typeof(TorqueXmlDeserializeIncludeAttribute), true))
						continue;
					p.SetValue(obj, _Value(p.PropertyType, e, progress), null);
					return;
				}
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
				{
					if (!_Named(f, name) || f.IsDefined(typeof(XmlIgnoreAttribute), true))
						continue;
					f.SetValue(obj, _Value(f.FieldType, e, progress));
					return;
				}
			}
			throw new InvalidDataException("Scene sets an unknown member " + name + " of " + obj.GetType().Name);
		}

		static IEnumerable<Type> _Hierarchy(Type type)
		{
			for (Type t = type; t != null; t = t.BaseType)
				yield return t;
		}

		static bool _Named(MemberInfo member, string name)
		{
			XmlElementAttribute element = member.GetCustomAttribute<XmlElementAttribute>(true);
			return member.Name == name || (element != null && element.ElementName == name);
		}

		static object _Value(Type type, XElement e, TorqueXmlDeserializer progress)
		{
			string text = e.Value.Trim();
			if (type == typeof(string))
				return e.Value;
			if (type.IsEnum)
				return Enum.Parse(type, text, true);
			if (type == typeof(Vector2) || type == typeof(Vector3) || type == typeof(Vector4) || type == typeof(Quaternion) || type == typeof(Color))
			{
				float[] f = text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries).Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
				if (type == typeof(Vector2))
					return new Vector2(f[0], f[1]);
				if (type == typeof(Vector3))
					return new Vector3(f[0], f[1], f[2]);
				if (type == typeof(Vector4))
					return new Vector4(f[0], f[1], f[2], f[3]);
				if (type == typeof(Quaternion))
					return new Quaternion(f[0], f[1], f[2], f[3]);
				return new Color((int)f[0], (int)f[1], (int)f[2], f.Length > 3 ? (int)f[3] : 255);
			}
			if (type.IsPrimitive || type == typeof(decimal))
				return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
			Type item = type.IsArray ? type.GetElementType() : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
			if (item != null)
			{
				IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(item));
				foreach (XElement child in e.Elements())
				{
					progress.RecurseCurrentCount++;
					list.Add(_Item(item, child, progress));
				}
				if (!type.IsArray)
					return list;
				Array array = Array.CreateInstance(item, list.Count);
				list.CopyTo(array, 0);
				return array;
			}
			XElement typed = e.Elements().FirstOrDefault();
			if (typed != null && _types != null && _types.ContainsKey(typed.Name.LocalName) && type.IsAssignableFrom(_types[typed.Name.LocalName]))
				return _Make(_types[typed.Name.LocalName], typed, progress);
			return _Make(type, e, progress);
		}

		/// <summary>
		/// A list entry: an element named after the item type or a type derived from it, or a value.
		/// </summary>
		static object _Item(Type item, XElement e, TorqueXmlDeserializer progress)
		{
			Type type;
			if (_types.TryGetValue(e.Name.LocalName, out type) && item.IsAssignableFrom(type) && !item.IsPrimitive && item != typeof(string) && !item.IsValueType)
				return _Make(type, e, progress);
			return _Value(item, e, progress);
		}
	}
}
