/*
 * An Entity subtype that starts with glowAmount at zero and loads content exactly as its base
 * class does.
 */
using Microsoft.Xna.Framework;
using SharedContent;

namespace FunGame
{
    public class Engine : Entity
    {
        private float time;

        public Engine()
        {
            glowAmount = 0;
        }       

        public override void LoadContent(string fileString)
        {
            base.LoadContent(fileString); 
        }      
    }
}
