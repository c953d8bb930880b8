/*
 * Reads permanent resources from a project through server-side TQL queries, then refills two
 * shared lookups: skill rows to their player and scheduled allocations to what they allocate. The
 * three queries run in sequence, and a failure in any of them ends the work early.
 */
using Teamplan;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Newtonsoft.Json;
using Microsoft.Win32;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Xml.Serialization;
using System.Linq;
using Newtonsoft.Json.Linq;

using Form = System.Windows.Forms.Form;
using HorizontalAlignment = System.Windows.Forms.HorizontalAlignment;

namespace APPToProcore
{
    internal static partial class TeamplanFuncs
    {
        internal static List<Resource_pc> GetMirilioProjectResources(Teamplan.Project Prj)
        {
            List<Resource_pc> rtn = new List<Resource_pc>();

            try
            {
                string strQuery = "Select id,Name from Permanentresource";
                var ResourceRows = Prj.ExecuteTQL(strQuery, ppTqlQueryOption.ppNoExpansion, ppExecLocale.ppExecuteOnServer);
                int i = 0;

                foreach (dynamic rw in ResourceRows)
                {
                    Resource_pc resource = new Resource_pc();
                    // Reset per row so the columns are read in query order: column 0 is id, column
                    // 1 is Name.
                    i = 0;
                    resource.Resource_id_pc = rw[i++];
                    resource.source_uid = resource.Resource_id_pc.ToString();
                    resource.ResourceName = JSONCleaner.Clean(rw[i++]);
                    rtn.Add(resource);
                }

                // Cleared before refilling so entries from an earlier call do not remain; if a
                // later query fails, the lookup is left partly filled.
                ResourceSkillLookup.Clear();

                strQuery = "Select id,Player from PermResourceSkill";
                var SkillRows = Prj.ExecuteTQL(strQuery, ppTqlQueryOption.ppNoExpansion, ppExecLocale.ppExecuteOnServer);

                foreach (dynamic rw in SkillRows)
                {
                    ResourceSkillLookup.Add(rw[0], rw[1]);
                }
                
                AllocSkillLookup.Clear();
                
                strQuery =
                    "Select id,AllocationOf from PermanentScheduledAllocation"; 
                var AllocationRows = Prj.ExecuteTQL(strQuery, ppTqlQueryOption.ppNoExpansion, ppExecLocale.ppExecuteOnServer);

                foreach (dynamic rw in AllocationRows)
                {
                    AllocSkillLookup.Add(rw[0], rw[1]);
                }
                
            }
            catch (Exception ex)
            {
                // The exception is logged, not rethrown, so the caller gets whatever resources
                // were collected, possibly an empty list.
                LogInternal("Error in procedure GetMirilioProjectResources", ex.Message, MessageType.eError);
            }
            return rtn;
        }
    }
}
