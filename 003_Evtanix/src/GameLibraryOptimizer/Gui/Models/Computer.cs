/*
 * Represents the local machine as an IHasPath node with an empty Path and the machine name from
 * Environment, plus the drive list and performance analyser passed to its constructor.
 */
using System;

namespace Evtanix.GameLibraryOptimizer.Gui.Models
{
    class Computer : IHasPath
    {
        public string Path { get; private set; } = "";
        public string Name { get; private set; } = Environment.MachineName;
        public DriveList Drives { get; private set; }
        public DrivePerformanceAnalyser DrivePerformanceAnalyser { get; private set; }

        public Computer(DriveList DriveList, DrivePerformanceAnalyser DrivePerformanceAnalyser)
        {
            Drives = DriveList;
            this.DrivePerformanceAnalyser = DrivePerformanceAnalyser;
        }
    }
}
