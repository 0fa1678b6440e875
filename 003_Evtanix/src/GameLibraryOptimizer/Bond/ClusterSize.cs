namespace Evtanix.GameLibraryOptimizer.Bond {
    [System.CodeDom.Compiler.GeneratedCode("gbc", "0.4.0.1")]
    public enum ClusterSize {
        _512B = 512,
        _1KB = 1024,
        _2KB = 2048,
        _4KB = 4096,
        _8KB = 8192,
        _16KB = 16384,
        _32KB = 32768,
        _64KB = 65536,
    }
}
