/*
 * Holds a sub-navigation setting as two enum choices: NvaType picks bottom, left or accordion
 * navigation, and NvaView picks how entries are shown.
 */
using System;

namespace MelvoZa.Website.Models
{
    [Serializable]
    public class SubNvaViewConfigViewModel
    {
        public enum NvaTypeValue
        {
            BottomNavigation,
            LeftNavigation,
            AccordionNavigation
        }
        public enum NvaViewValue
        {
            IcoView,
            IcoTextView
        }

        public NvaTypeValue NvaType { get; set; }

        public NvaViewValue NvaView { get; set; }
    }
}
