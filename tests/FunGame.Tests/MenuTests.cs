using Microsoft.Xna.Framework;
using Xunit;

namespace FunGame.Tests
{
    public class MenuTests
    {
        class Campaign : CampaignMenuScreen
        {
            public int Rows => MenuEntries.Count;
        }

        // The slot list waits while the slot-load popup is on top, so it never lists stale saves.
        [Fact]
        public void CampaignListWaitsForTheSlotLoad()
        {
            ScreenManager sm = Fakes.Manager();
            sm.LocalSaveData = new SaveData[3];
            Campaign menu = new Campaign { ScreenManager = sm };
            menu.Update(new GameTime(), true, false, true);
            Assert.Equal(0, menu.Rows);
            sm.LocalSaveData[1] = new SaveData();
            menu.Update(new GameTime(), false, false, true);
            Assert.Equal(2, menu.Rows);
        }
    }
}
