using Microsoft.Xna.Framework;

namespace FunGame
{
    /// <summary>
    /// One line of a shop list: its text and price. Name is the item it buys; the text is the name
    /// or "Upgrade". Locked items (trial) and maxed ones show so instead of the price.
    /// </summary>
    public class BuyListEntry
    {
        TabMenuLabel label;
        TabMenuLabel costLabel;

        public string Name { get; set; }
        public int Cost { get; set; }
        public bool Locked { get; set; }
        public bool Maxed { get; set; }
        public BuyListType BuyListType { get; set; }

        public BuyListEntry(string text, string name, int cost, int index, GameScreen screen)
        {
            Name = name;
            Cost = cost;
            label = new TabMenuLabel(Color.Black, text == name ? name : text + ": " + name, index, screen);
            costLabel = new TabMenuLabel(Color.Black, cost.ToString(), index, screen);
        }

        public void Draw(GameScreen screen, Vector2 position, bool isSelected, GameTime gameTime)
        {
            costLabel.LabelString = Maxed ? "Maxed" : Locked ? "Full game only" : Cost.ToString();
            costLabel.Position = position + new Vector2(26, 24);
            costLabel.Color = Locked ? Color.Gray : Color.LimeGreen;
            costLabel.Draw(gameTime);
            DrawGlow(screen, position, isSelected, gameTime);
        }

        public void DrawGlow(GameScreen screen, Vector2 position, bool isSelected, GameTime gameTime)
        {
            label.Position = position + new Vector2(140, 24);
            label.Color = Locked ? Color.Gray : isSelected ? Color.Yellow : Color.White;
            label.Draw(gameTime);
        }

        public int GetHeight(GameScreen screen)
        {
            return screen.ScreenManager.SmallFont.LineSpacing + 12;
        }
    }
}
