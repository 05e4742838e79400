/*
 * Holds the data for one purchased item.
 */
using System;

namespace Cricket.Main
{
    public class CareerItem
    {
        /// <summary>
        /// Counts whole days since Purchased, because the int cast drops any partial day.
        /// </summary>
        public int Age { get { return (int)DateTime.Now.Subtract(this.Purchased).TotalDays; } }
        public int Cost, Paid;
        public float Interest;
        public string Name;
        public DateTime Purchased;
    }
}
