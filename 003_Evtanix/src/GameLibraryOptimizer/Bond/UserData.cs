namespace Evtanix.GameLibraryOptimizer.Bond {
    [global::Bond.Schema]
    [System.CodeDom.Compiler.GeneratedCode("gbc", "0.4.0.1")]
    public class UserData {
        [global::Bond.Id(0)]
        public ulong Installed { get; set; }

        [global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        [global::Bond.Id(1)]
        public string InstallerName { get; set; }

        [global::Bond.Id(2)]
        [global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        public string Instance { get; set; }

        [global::Bond.Id(3)]
        public ulong LastUpdateCheckDay { get; set; }

        [global::Bond.Id(4)]
        public bool AutoStartEnabled { get; set; }

        [global::Bond.Id(5)]
        public bool AutoUpdateEnabled { get; set; }

        [global::Bond.Id(6)]
        public bool ShowTrayEnabled { get; set; }

        [global::Bond.Id(7)]
        [global::Bond.Type(typeof(System.Collections.Generic.Dictionary<global::Bond.Tag.wstring, double>))]
        public System.Collections.Generic.Dictionary<string, double> DrivePerformancesV1 { get; set; }
        
        [global::Bond.Id(8)]
        [global::Bond.Type(typeof(System.Collections.Generic.Dictionary<global::Bond.Tag.wstring, ApplicationData>))]
        public System.Collections.Generic.Dictionary<string, ApplicationData> ApplicationData { get; set; }

        [global::Bond.Id(9)]
        [global::Bond.Type(typeof(global::Bond.Tag.nullable<OptimizationSnapshot>))]
        public OptimizationSnapshot OptimizationSnapshot { get; set; }

        [global::Bond.Id(10)]
        [global::Bond.Type(typeof(System.Collections.Generic.Dictionary<global::Bond.Tag.wstring, AdviceData>))]
        public System.Collections.Generic.Dictionary<string, AdviceData> AdviceData { get; set; }

        public UserData() : this("Evtanix.GameLibraryOptimizer.Bond.UserData", "UserData") {
        }

        protected UserData(string fullName, string name) {
            Installed = 0;
            InstallerName = "";
            Instance = "";
            LastUpdateCheckDay = 0;
            AutoStartEnabled = true;
            AutoUpdateEnabled = true;
            ShowTrayEnabled = true;
            DrivePerformancesV1 = new System.Collections.Generic.Dictionary<string, double>();
            ApplicationData = new System.Collections.Generic.Dictionary<string, ApplicationData>();
            AdviceData = new System.Collections.Generic.Dictionary<string, AdviceData>();
        }
    }
}
