// Stand-in for the engine (GarageGames.Torque.*): the namespaces the game imports that hold none of
// the types it uses. Each must exist for the game's using directives to compile, and a namespace
// exists in an assembly only through a type, so each holds an empty internal one.
namespace GarageGames.Torque.Core.Xml { static class NamespaceMarker { } }
namespace GarageGames.Torque.T2D { static class NamespaceMarker { } }
namespace GarageGames.Torque.TS { static class NamespaceMarker { } }
namespace GarageGames.Torque.Util { static class NamespaceMarker { } }
namespace GarageGames.Torque.XNA { static class NamespaceMarker { } }
