/*
 * Plain fields for one sponsorship: start, duration, amount and name.
 */
using System;

namespace Cricket.Main
{
    public class CareerSponsorship
    {
        public DateTime Start;
        public int Duration;
        public int Amount;
        public string Name;
    }
}
