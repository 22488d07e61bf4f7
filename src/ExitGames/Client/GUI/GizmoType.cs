/*
 * Lists four gizmo shapes: wire and solid forms of a sphere and a cube.
 */
namespace ExitGames.Client.GUI
{
  public enum GizmoType
  {
    WireSphere,
    Sphere,
    WireCube,
    Cube
  }
}
