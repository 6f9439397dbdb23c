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
        /// This restores Cash from the saved PreviousCash value.
        /// </summary>
        public void SetPreviousCash()
        {
            Cash = PreviousCash;
        }

        public void SetString(String str)
        {
            CashString = str;
        }
    }
}
