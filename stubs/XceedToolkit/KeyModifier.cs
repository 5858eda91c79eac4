// Stands in for the Xceed WPF toolkit's KeyModifier and KeyModifierCollection: the keys a gesture needs held down.
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace Xceed.Wpf.Toolkit.Core.Input
{
    public enum KeyModifier
    {
        /// <summary>No modifier key may be down.</summary>
        None,
        Ctrl,
        Shift,
        Alt
    }

    public class KeyModifierCollection : Collection<KeyModifier>
    {
        /// <summary>
        /// True when the keyboard's modifier keys are exactly the ones in the collection.
        /// </summary>
        public bool AreActive()
        {
            ModifierKeys wanted = ModifierKeys.None;
            foreach (KeyModifier modifier in this.Where(m => m != KeyModifier.None))
            {
                wanted |= modifier == KeyModifier.Ctrl ? ModifierKeys.Control : modifier == KeyModifier.Shift ? ModifierKeys.Shift : ModifierKeys.Alt;
            }
            return Keyboard.Modifiers == wanted;
        }
    }
}
