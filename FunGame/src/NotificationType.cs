/*
 * Separates controller notifications from normal ones when a notification is shown.
 */
namespace FunGame {
    public enum NotificationType { Controller, Normal }
}
