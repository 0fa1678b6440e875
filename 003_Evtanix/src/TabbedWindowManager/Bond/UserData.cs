namespace Evtanix.TabbedWindowManager.Bond
{
    [global::Bond.Schema]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("gbc", "0.12.1.0")]
    public class UserData
    {
        [global::Bond.Id(0)] public ulong Installed { get; set; }
        [global::Bond.Id(1), global::Bond.Type(typeof(global::Bond.Tag.wstring))] public string InstallerName { get; set; }
        [global::Bond.Id(2), global::Bond.Type(typeof(global::Bond.Tag.wstring))] public string Instance { get; set; }
        [global::Bond.Id(3)] public ulong LastUpdateCheckDay { get; set; }
        [global::Bond.Id(4)] public ulong LastFreeVersionReminderDay { get; set; }
        [global::Bond.Id(5)] public bool AutoStartEnabled { get; set; }
        [global::Bond.Id(6)] public bool AutoUpdateEnabled { get; set; }
        [global::Bond.Id(7)] public bool ShowTrayEnabled { get; set; }
        [global::Bond.Id(8)] public bool ShowSatisfactionSurvey { get; set; }
        [global::Bond.Id(9)] public uint GlobalRating { get; set; }
        [global::Bond.Id(10), global::Bond.Type(typeof(global::Bond.Tag.wstring))] public string Source { get; set; }

        public UserData() : this("Evtanix.TabbedWindowManager.Bond.UserData", "UserData")
        {
        }

        protected UserData(string fullName, string name)
        {
            Installed = 0;
            InstallerName = "";
            Instance = "";
            LastUpdateCheckDay = 0;
            LastFreeVersionReminderDay = 0;
            AutoStartEnabled = true;
            AutoUpdateEnabled = true;
            ShowTrayEnabled = true;
            ShowSatisfactionSurvey = true;
            GlobalRating = 0;
            Source = "";
        }
    }
}
