namespace Evtanix.GameLibraryOptimizer.Bond {
    [global::Bond.Schema]
    [System.CodeDom.Compiler.GeneratedCode("gbc", "0.4.0.1")]
    public class AdviceData {
        [global::Bond.Id(0)]
        public bool Ignored { get; set; }

        public AdviceData() : this("Evtanix.GameLibraryOptimizer.Bond.AdviceData", "AdviceData") {
        }

        protected AdviceData(string fullName, string name) {
            Ignored = false;
        }
    }
}
