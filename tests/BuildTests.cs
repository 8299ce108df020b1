/*
 * Each test starts from Fresh.Start, builds objects inside Engine.Build, and checks the game's
 * components through their public state.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The game's components running on the stand-ins in this process.</summary>
    public class BuildTests
    {
        [Fact]
        public void SeedMasterFirstRunSeedIsSavedAndFoundAfterRebuild()
        {
            Fresh.Start();
            SeedMaster.all_my_seeds = new Dictionary<Tree, int>();
            Engine.Build(() => new GameObject("SeedMaster", typeof(SeedMaster)));
            var given = new Dictionary<Tree, int>(SeedMaster.all_my_seeds);
            Assert.Single(given);
            // The first run must give exactly one seed entry, with value 1. After Engine.Reset and
            // a cleared dictionary, a second build must restore equal contents.
            Assert.Equal(1, Assert.Single(given.Values));

            Engine.Reset();
            SeedMaster.all_my_seeds = new Dictionary<Tree, int>();
            Engine.Build(() => new GameObject("SeedMaster", typeof(SeedMaster)));
            Assert.Equal(given, SeedMaster.all_my_seeds);
        }

        [Fact]
        public void ReadCsvReadsATableFromResources()
        {
            Fresh.Start();
            ReadCsv.autoFillBooks = null;
            ReadCsv table = null;
            Engine.Build(() =>
            {
                table = new GameObject("Table").AddComponent<ReadCsv>();
                table.fileName = "treename";
            });
            Assert.NotNull(table.m_ArrayData);
            Assert.Equal("梅花", table.GetStringByIdAndName("prunus", "name"));
            // An id that is not in the table gives an empty string rather than null or an
            // exception.
            Assert.Equal("", table.GetStringByIdAndName("no such id", "name"));
        }

        [Fact]
        public void InvokeDisableClosesItsObjectAfterItsSeconds()
        {
            Fresh.Start();
            GameObject panel = null;
            Engine.Build(() => { panel = new GameObject("Panel"); panel.AddComponent<InvokeDisable>().seconds = 0.5f; });
            // The first 0.3 s is short of the 0.5 s delay, so the panel stays active. The next 0.3
            // s brings the total to 0.6 s, past the delay, so the panel is off.
            Engine.Run(0.3f);
            Assert.True(panel.activeSelf);
            Engine.Run(0.3f);
            Assert.False(panel.activeSelf);
        }
    }
}
