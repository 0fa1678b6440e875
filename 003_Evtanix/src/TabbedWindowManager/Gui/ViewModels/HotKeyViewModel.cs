/*
 * Reaches one string property of Configuration by reflection and splits it into four modifier
 * flags and a key. Each setter that changes a field calls Write, which joins the fields and stores
 * them at once. Read suppresses those writes while it is parsing. Edit and Apply copy the stored
 * string into m_savedValue, and Cancel restores from it. SetVirtualKeyCode turns a virtual-key
 * code into a key name through a static table.
 */
using Caliburn.Micro;
using Evtanix.TabbedWindowManager.Bond;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Evtanix.TabbedWindowManager.Gui.ViewModels
{
    /// <summary>
    /// Edits one hot key of the configuration, a string property that holds "Shift+Ctrl+Win+Alt+Key"
    /// (the modifiers that are on, then the key; "" for no hot key). Each change is written to the
    /// configuration at once; Cancel puts back the value that Edit or Apply last saw.
    /// </summary>
    internal sealed class HotKeyViewModel : PropertyChangedBase
    {
        public HotKeyViewModel(Configuration Configuration, string PropertyName)
        {
            m_configuration = Configuration;
            // The name must be a public property of Configuration that holds a string, since Value
            // casts what it reads to string.
            m_property = typeof(Configuration).GetProperty(PropertyName);
            // The snapshot is taken here, so a Cancel without a prior Edit returns to the value
            // found at construction.
            m_savedValue = Value;
            Read(m_savedValue);
        }

        /// <summary>The hot key's label: the Configurator string named like its property.</summary>
        public string Description
        {
            // The string is looked up by the property's name in the Configurator culture.
            get { return Strings.Configurator.ResourceManager.GetString(m_property.Name, Strings.Configurator.Culture); }
        }

        public bool Shift
        {
            get { return m_shift; }
            set { if (m_shift != value) { m_shift = value; NotifyOfPropertyChange(() => Shift); Write(); } }
        }

        public bool Control
        {
            get { return m_control; }
            set { if (m_control != value) { m_control = value; NotifyOfPropertyChange(() => Control); Write(); } }
        }

        public bool Windows
        {
            get { return m_windows; }
            set { if (m_windows != value) { m_windows = value; NotifyOfPropertyChange(() => Windows); Write(); } }
        }

        public bool Alt
        {
            get { return m_alt; }
            set { if (m_alt != value) { m_alt = value; NotifyOfPropertyChange(() => Alt); Write(); } }
        }

        /// <summary>The key's name as the configuration writes it ("W", "PgUp", "F2", "+"), or "".</summary>
        public string Key
        {
            get { return m_key; }
            private set { if (m_key != value) { m_key = value; NotifyOfPropertyChange(() => Key); Write(); } }
        }

        public bool IsEditing
        {
            get { return m_isEditing; }
            private set { if (m_isEditing != value) { m_isEditing = value; NotifyOfPropertyChange(() => IsEditing); } }
        }

        public void Edit()
        {
            m_savedValue = Value;
            IsEditing = true;
        }

        public void Apply()
        {
            // Writing first stores the normalized form of the current fields, so the snapshot is
            // taken from that.
            Write();
            m_savedValue = Value;
            IsEditing = false;
        }

        public void Cancel()
        {
            Read(m_savedValue);
            // The saved string is assigned directly and not through Write, so it is stored exactly
            // as it was saved.
            Value = m_savedValue;
            IsEditing = false;
        }

        /// <summary>Clears the hot key.</summary>
        public void Reset()
        {
            // Read clears every flag and the key without storing anything, and Write then stores
            // "" because the key is empty.
            Read("");
            Write();
        }

        public void ToggleShift() { Shift = !Shift; }
        public void ToggleControl() { Control = !Control; }
        public void ToggleWindows() { Windows = !Windows; }
        public void ToggleAlt() { Alt = !Alt; }

        /// <summary>Takes a Windows virtual-key code as the key; a key without a name is ignored.</summary>
        public void SetVirtualKeyCode(int VirtualKeyCode)
        {
            string name;
            // An unknown code leaves Key unchanged, while 0x41 gives "A" and 0x70 gives "F1".
            if (KeyNames.TryGetValue(VirtualKeyCode, out name))
                Key = name;
        }

        private string Value
        {
            // A null property value reads as "".
            get { return (string)m_property.GetValue(m_configuration) ?? ""; }
            set { m_property.SetValue(m_configuration, value); }
        }

        private void Read(string value)
        {
            // The flag stops each setter's Write from storing a half-parsed value, such as Shift
            // already set while Key still holds the old key.
            m_reading = true;
            string rest = value ?? "";
            // Modifiers are taken only in this order, the one Write uses. Tracing "Alt+Shift+A",
            // only Alt matches, so "Shift+A" becomes the Key.
            Shift = TakeModifier(ref rest, "Shift+");
            Control = TakeModifier(ref rest, "Ctrl+");
            Windows = TakeModifier(ref rest, "Win+");
            Alt = TakeModifier(ref rest, "Alt+");
            Key = rest;
            m_reading = false;
        }

        private static bool TakeModifier(ref string rest, string modifier)
        {
            // "Ctrl+Win++" leaves "+" as the key: a modifier is taken only if a key follows it.
            if (rest.Length <= modifier.Length || !rest.StartsWith(modifier))
                return false;
            // "Ctrl+W" with "Ctrl+" leaves rest as "W".
            rest = rest.Substring(modifier.Length);
            return true;
        }

        private void Write()
        {
            if (m_reading)
                return;
            // Modifiers that are off become null and are filtered out, so Ctrl and Win with key
            // "F2" give "Ctrl+Win+F2".
            var parts = new[] { Shift ? "Shift" : null, Control ? "Ctrl" : null, Windows ? "Win" : null, Alt ? "Alt" : null, Key };
            // Without a key, the stored value is "" even when modifiers are on.
            Value = string.IsNullOrEmpty(Key) ? "" : string.Join("+", parts.Where(x => x != null));
        }

        private static readonly Dictionary<int, string> KeyNames = BuildKeyNames();

        private static Dictionary<int, string> BuildKeyNames()
        {
            // The numpad and main-keyboard codes for "+", "-", "." and "/" map to the same names.
            var names = new Dictionary<int, string>
            {
                { 0x08, "Backspace" }, { 0x09, "Tab" }, { 0x13, "Pause" }, { 0x20, "Space" },
                { 0x21, "PgUp" }, { 0x22, "PgDown" }, { 0x23, "End" }, { 0x24, "Home" },
                { 0x25, "Left" }, { 0x26, "Up" }, { 0x27, "Right" }, { 0x28, "Down" }, { 0x2D, "Ins" },
                { 0x6A, "*" }, { 0x6B, "+" }, { 0x6D, "-" }, { 0x6E, "." }, { 0x6F, "/" },
                { 0xBA, ";" }, { 0xBB, "+" }, { 0xBC, "," }, { 0xBD, "-" }, { 0xBE, "." }, { 0xBF, "/" },
                { 0xC0, "`" }, { 0xDB, "[" }, { 0xDC, "\\" }, { 0xDD, "]" }, { 0xDE, "'" },
            };
            // Codes 0x30 to 0x39 give "0" to "9", and codes 0x60 to 0x69 give "Num0" to "Num9".
            for (int i = 0; i < 10; i++)
            {
                names[0x30 + i] = i.ToString();
                names[0x60 + i] = "Num" + i;
            }
            for (int i = 0; i < 26; i++)
                names[0x41 + i] = ((char)('A' + i)).ToString();
            // Codes 0x70 to 0x87 give "F1" to "F24".
            for (int i = 0; i < 24; i++)
                names[0x70 + i] = "F" + (i + 1);
            return names;
        }

        private readonly Configuration m_configuration;
        private readonly PropertyInfo m_property;
        private string m_savedValue;
        private bool m_reading;
        private bool m_shift;
        private bool m_control;
        private bool m_windows;
        private bool m_alt;
        /// <summary>
        /// Starting at "" makes a first Read with no key a no-change for the Key setter.
        /// </summary>
        private string m_key = "";
        private bool m_isEditing;
    }
}
