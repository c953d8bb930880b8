/*
 * Checks two TeamplanFuncs rules on a four-task schedule built with the Task helper.
 * AssignRowNumbers is expected to reorder the list in place by each task's order array and number
 * the rows from 1. CompareKeyValues is then run against copies made with
 * Task_pc.CopyCommonProperties, so each case changes one field on one side only.
 */
using System;
using System.Collections.Generic;
using APPToProcore;
using Xunit;

namespace APPToProcore.Tests
{
    public class CompareTests
    {
        /// <summary>
        /// Finish is always one day after start, and both name fields read "Task " plus the uid, so
        /// two tasks built from the same arguments differ in nothing else.
        /// </summary>
        static Task_pc Task(string uid, int[] order, DateTime start)
        {
            return new Task_pc { Source_uid = uid, OrderArray = order, Start_Date = start, Finish_Date = start.AddDays(1), Task_name = "Task " + uid, name = "Task " + uid };
        }

        [Fact]
        public void RowNumbersFollowOrderAndOnlyRealChangesCount()
        {
            var start = new DateTime(2027, 1, 4, 8, 0, 0);
            var schedule = new List<Task_pc>
            {
                Task("40", new[] { 100001000, 100002000 }, start),
                Task("37", new[] { 100001000 }, start),
                Task("39", new[] { 100001000, 100001000, 100001000 }, start),
                Task("38", new[] { 100001000, 100001000 }, start),
            };
            // The list is given out of order; the expected order puts [100001000] before its
            // longer arrays and puts the second element 100002000 after 100001000, so task 40
            // comes last.
            TeamplanFuncs.AssignRowNumbers(schedule);
            Assert.Equal(new[] { "37", "38", "39", "40" }, schedule.ConvertAll(t => t.Source_uid));
            Assert.Equal(new int?[] { 1, 2, 3, 4 }, schedule.ConvertAll(t => t.row_number_pc));

            // An unchanged copy must count as no change; the second argument is the local task.
            var remote = schedule.ConvertAll(t => { var c = new Task_pc(); Task_pc.CopyCommonProperties(t, c); return c; });
            Assert.False(TeamplanFuncs.CompareKeyValues(remote[0], schedule[0]));
            schedule[0].Percentage = 0.5;
            Assert.True(TeamplanFuncs.CompareKeyValues(remote[0], schedule[0]));

            // A ten-minute start shift is expected not to count as a change.
            remote[1].Start_Date = start.AddMinutes(10);
            Assert.False(TeamplanFuncs.CompareKeyValues(remote[1], schedule[1]));

            // A finish one whole day later and a new task name each count as a change.
            remote[2].Finish_Date = start.AddDays(2);
            Assert.True(TeamplanFuncs.CompareKeyValues(remote[2], schedule[2]));

            remote[3].Task_name = "Renamed";
            Assert.True(TeamplanFuncs.CompareKeyValues(remote[3], schedule[3]));
        }
    }
}
