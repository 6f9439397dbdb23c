/*
 * Holds a player's cash, a saved earlier cash value, rank points and a cash display string, all
 * set through plain setters with no checks.
 */
using System;

namespace FunGame
{
    public class PlayerWallet
    {
        public int Cash;
        public int PreviousCash;
        public int RankPoints;
        public String CashString = "";

        public void SetCash(int cash)
        {
            Cash = cash;
        }

        /// <summary>
        /// This saves the current Cash as PreviousCash.
        /// </summary>
        public void SetPreviousCash()
        {
            PreviousCash = Cash;
        }

        public void SetString(String str)
        {
            CashString = str;
        }
    }
}
