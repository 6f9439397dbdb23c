/*
 * Sets how a menu option is shown: as a checkbox, a slider, or nothing.
 */
namespace FunGame
{
    public enum OptionType { Checkbox, Slider, Nothing }
}
