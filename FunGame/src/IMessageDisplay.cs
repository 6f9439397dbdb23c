/*
 * Declares a component that the game can both draw and update, and that shows a text message with
 * an optional list of extra parameters.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace FunGame {
    interface IMessageDisplay : IDrawable, IUpdateable{
        void ShowMessage(String message, params object[] parameters);
    }

}
