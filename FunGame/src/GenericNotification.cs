using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FunGame {
  /// <summary>
  /// Lists a few routines for a single UI notification, primarily used for Events
  /// </summary>
  public struct GenericNotification : System.IComparable<GenericNotification> {
    public string Text;
    public Color  Color;
    public ControllerInfoType ContType;
    public NotificationType   NoteType;
    public Vector2 Position; //used for containers
    public bool    ShowPosition;
    public double  TimeStamp;

    /// <summary>
    /// Orders notifications by TimeStamp ascending, so a sorted list runs from oldest to newest;
    /// equal stamps compare as equal.
    /// </summary>
    public int CompareTo(GenericNotification gn) {
      return TimeStamp.CompareTo(gn.TimeStamp);
    }
  }

}
