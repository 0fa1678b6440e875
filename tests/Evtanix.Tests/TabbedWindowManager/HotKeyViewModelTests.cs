/*
 * Tests HotKeyViewModel, which reads and writes one hotkey string of a Configuration, chosen by
 * property name. Edit starts a session in which every toggle or key change is written to the
 * configuration at once. Cancel puts back the string from before Edit, and Apply makes the current
 * string the one that later cancels return to.
 */
using Evtanix.TabbedWindowManager.Bond;
using Evtanix.TabbedWindowManager.Gui.ViewModels;
using Xunit;

namespace Evtanix.Tests.TabbedWindowManager
{
    public class HotKeyViewModelTests
    {
        [Fact]
        public void ReadsModifiersAndAPlusKey()
        {
            var hotKey = new HotKeyViewModel(new Configuration(), nameof(Configuration.HotKeyAddAllByApplication));

            Assert.True(hotKey.Shift && hotKey.Control && hotKey.Windows);
            Assert.False(hotKey.Alt);
            // The key is "+" even though "+" also separates the modifiers.
            Assert.Equal("+", hotKey.Key);
        }

        [Fact]
        public void EditsWriteTheStringAndCancelPutsItBack()
        {
            var configuration = new Configuration();
            var hotKey = new HotKeyViewModel(configuration, nameof(Configuration.HotKeyMoveTabRight));
            hotKey.Edit();

            hotKey.ToggleControl();
            hotKey.SetVirtualKeyCode(0x70);
            hotKey.ToggleShift();
            // The default is "Ctrl+Win+Alt+PgDown". Turning Ctrl off, setting F1 and turning Shift
            // on writes the string in the order Shift, Win, Alt, key.
            Assert.Equal("Shift+Win+Alt+F1", configuration.HotKeyMoveTabRight);

            // A key without a name is not taken.
            hotKey.SetVirtualKeyCode(0xFF);
            Assert.Equal("F1", hotKey.Key);

            hotKey.Cancel();
            Assert.Equal("Ctrl+Win+Alt+PgDown", configuration.HotKeyMoveTabRight);
            Assert.False(hotKey.Shift);
            Assert.False(hotKey.IsEditing);

            hotKey.Edit();
            hotKey.Reset();
            hotKey.Apply();
            hotKey.Cancel();
            // Apply commits the empty string left by Reset, so the later Cancel has nothing else
            // to return to.
            Assert.Equal("", configuration.HotKeyMoveTabRight);
        }
    }
}
