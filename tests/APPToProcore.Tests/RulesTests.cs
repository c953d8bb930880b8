/*
 * Pins small rules of TeamplanFuncs and Rest. Private static helpers are called by name through
 * Call, while public rules are called directly. The Procore id map is static and shared, so every
 * test that reads it clears it and adds its own entries first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xunit;

namespace APPToProcore.Tests
{
    public class RulesTests
    {
        /// <summary>
        /// Looks up a non-public static method by name and casts its result. A wrong name fails
        /// with a NullReferenceException, because GetMethod then gives null.
        /// </summary>
        static T Call<T>(Type type, string name, params object[] args)
        {
            return (T)type.GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
        }

        [Fact]
        public void OrderStringsKeepOnlyRunsOfNineDigitsOrMore()
        {
            // The eight-digit middle piece 12345678 is dropped, leaving the two nine-digit values;
            // "12.345" has none.
            Assert.Equal(new[] { 100001000, 100002000 }, Call<int[]>(typeof(TeamplanFuncs), "ParseOrderString", "100001000.12345678.100002000"));
            Assert.Empty(Call<int[]>(typeof(TeamplanFuncs), "ParseOrderString", "12.345"));
        }

        [Fact]
        public void DatesDifferOnlyBeyondFifteenMinutes()
        {
            var d = new DateTime(2027, 1, 4, 8, 0, 0);
            // Exactly 15 minutes apart is not a difference but 16 is. Two nulls are equal, and one
            // null against a date is a difference.
            Assert.False(TeamplanFuncs.DateDiff(d, d.AddMinutes(15)));
            Assert.True(TeamplanFuncs.DateDiff(d, d.AddMinutes(16)));
            Assert.False(TeamplanFuncs.DateDiff(null, null));
            Assert.True(TeamplanFuncs.DateDiff(null, d));
        }

        [Fact]
        public void ResourcesMatchThroughTheIdMapInOrder()
        {
            TeamplanFuncs.ClearProcoreIdToMap();
            TeamplanFuncs.AddProcoreIdToMap("50", "900050");
            TeamplanFuncs.AddProcoreIdToMap("51", "900051");
            Assert.True(TeamplanFuncs.ResourcesMatch(new long[] { 50, 51 }, new long[] { 900050, 900051 }));
            // The same pair in reverse order fails, so matching goes by position. Unmapped 52
            // fails, a length mismatch fails, and null against an empty array matches.
            Assert.False(TeamplanFuncs.ResourcesMatch(new long[] { 51, 50 }, new long[] { 900050, 900051 }));
            Assert.False(TeamplanFuncs.ResourcesMatch(new long[] { 52 }, new long[] { 900052 }));
            Assert.False(TeamplanFuncs.ResourcesMatch(new long[] { 50 }, new long[] { 900050, 900051 }));
            Assert.True(TeamplanFuncs.ResourcesMatch(null, new long[0]));
        }

        [Fact]
        public void SyncBatchesHoldAtMostNineHundredTasks()
        {
            // 1801 tasks give 900 + 900 + 1 in their original order; an empty list gives no
            // batches.
            var tasks = Enumerable.Range(0, 1801).Select(i => new Task_pc { Source_uid = i.ToString() }).ToList();
            var batches = Call<List<List<Task_pc>>>(typeof(Rest), "SplitIntoLimitedSizeSubGroups", tasks);
            Assert.Equal(new[] { 900, 900, 1 }, batches.Select(b => b.Count));
            Assert.Equal(tasks, batches.SelectMany(b => b));
            Assert.Empty(Call<List<List<Task_pc>>>(typeof(Rest), "SplitIntoLimitedSizeSubGroups", new List<Task_pc>()));
        }

        [Fact]
        public void ParentAndResourceIdsAreSentThroughTheIdMap()
        {
            TeamplanFuncs.ClearProcoreIdToMap();
            TeamplanFuncs.AddProcoreIdToMap("37", "700037");
            // A mapped parent gives its mapped id as bare text. Unmapped 38, zero and null each
            // give the text of two double quotes.
            Assert.Equal("700037", Call<string>(typeof(Rest), "FormatParentID", (long?)37));
            Assert.Equal("\"\"", Call<string>(typeof(Rest), "FormatParentID", (long?)38));
            Assert.Equal("\"\"", Call<string>(typeof(Rest), "FormatParentID", (long?)0));
            Assert.Equal("\"\"", Call<string>(typeof(Rest), "FormatParentID", new object[] { null }));
            // From [37, 38] only the mapped 37 comes out; unmapped 38 is left out.
            Assert.Equal("700037", Call<string>(typeof(Rest), "MirilioArrayToPCString", new long[] { 37, 38 }));
        }
    }
}
