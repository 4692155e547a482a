// Stand-in for the engine (GarageGames.Torque.*): the namespaces the game imports that hold none of
// the types it uses. Each must exist for the game's using directives to compile, and a namespace
// exists in an assembly only through a type, so each holds an empty internal one.
namespace GarageGames.Torque.BloomPostEffect { static class NamespaceMarker { } }
namespace GarageGames.Torque.Core.Xml { static class NamespaceMarker { } }
namespace GarageGames.Torque.Debug { static class NamespaceMarker { } }
namespace GarageGames.Torque.Debugging.DebugRendering { static class NamespaceMarker { } }
namespace GarageGames.Torque.Fonts { static class NamespaceMarker { } }
namespace GarageGames.Torque.Game { static class NamespaceMarker { } }
namespace GarageGames.Torque.GameEnums { static class NamespaceMarker { } }
namespace GarageGames.Torque.Interior { static class NamespaceMarker { } }
namespace GarageGames.Torque.Material { static class NamespaceMarker { } }
namespace GarageGames.Torque.Math { static class NamespaceMarker { } }
namespace GarageGames.Torque.Net { static class NamespaceMarker { } }
namespace GarageGames.Torque.ParticleFX { static class NamespaceMarker { } }
namespace GarageGames.Torque.Particles { static class NamespaceMarker { } }
namespace GarageGames.Torque.PhysicsAbstraction { static class NamespaceMarker { } }
namespace GarageGames.Torque.RenderUtility { static class NamespaceMarker { } }
namespace GarageGames.Torque.Resource { static class NamespaceMarker { } }
namespace GarageGames.Torque.RuntimeAssets { static class NamespaceMarker { } }
namespace GarageGames.Torque.SFX { static class NamespaceMarker { } }
namespace GarageGames.Torque.Scene { static class NamespaceMarker { } }
namespace GarageGames.Torque.Serialization { static class NamespaceMarker { } }
namespace GarageGames.Torque.SimObject { static class NamespaceMarker { } }
namespace GarageGames.Torque.T2D { static class NamespaceMarker { } }
namespace GarageGames.Torque.T3D.Physics { static class NamespaceMarker { } }
namespace GarageGames.Torque.TGE { static class NamespaceMarker { } }
namespace GarageGames.Torque.TS { static class NamespaceMarker { } }
namespace GarageGames.Torque.Timing { static class NamespaceMarker { } }
namespace GarageGames.Torque.Util { static class NamespaceMarker { } }
namespace GarageGames.Torque.X2D { static class NamespaceMarker { } }
namespace GarageGames.Torque.XBox { static class NamespaceMarker { } }
namespace GarageGames.Torque.XNA { static class NamespaceMarker { } }
