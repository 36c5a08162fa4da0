/*
 * Fetches the group list from the cloud API and turns it into sorted Group entries whose names
 * show the full parent path. When child counting is enabled, it also adds machine counts from
 * descendants up to three levels down. The JSON response is loaded into two parallel lists of
 * identical copies: one copy has its names rewritten, while the other keeps the plain names and
 * counts for lookups. The full list is saved to Globals.GroupsAll before groups without machines
 * are optionally removed.
 */
namespace ElriLin
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Windows.Forms;
    using System.Text.RegularExpressions;
    using Microsoft.Win32;
    using Excel = Microsoft.Office.Interop.Excel;
    using Newtonsoft.Json;
    using System.Web.UI;
    using HtmlAgilityPack;
    using ObroVik.MSO;

    public partial class ExcelHelper
    {
        //Gets Groups from the cloud OLDER version
        public List<Group> FillGroupsOlder()
        {
            List<Group> groups = new List<Group>();
            string url = "";
            dynamic groupsJson = "";
            dynamic response = "";
            int countArr = 0;
            JsonSerializerSettings settings = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Include,
                MissingMemberHandling = MissingMemberHandling.Ignore
            };
            RestClientInterface restClientInterface = new RestClientInterface();

            //gets all groups
            url = Globals.CloudServer + "/api/v1/groups";
            restClientInterface.EndPoint = url;
            restClientInterface.Method = HttpVerb.GET;
            var json = restClientInterface.MakeRequest(Globals.Token).ToString();
            // The response is read dynamically, so the code expects a top-level "groups" array
            // whose items have name, id, parent_id and machines_count.
            response = Newtonsoft.Json.JsonConvert.DeserializeObject(json, settings);
            groupsJson = response.groups;
            countArr = (int)groupsJson.Count;
            List<Group> helpGroups = new List<Group>();

            //fills all groups
            List<Group> helpGroups2 = new List<Group>();
            for (int index = 0; index < countArr; index++)
            {
                Group grp2 = new Group();
                grp2.Text = groupsJson[index]["name"].ToString();
                grp2.Value = groupsJson[index]["id"].ToString();
                grp2.ParentId = groupsJson[index]["parent_id"].ToString();
                grp2.Count = groupsJson[index]["machines_count"];
                // CountChildren starts as the group's own machine count and grows later only if
                // child counting runs.
                grp2.CountChildren = groupsJson[index]["machines_count"];
                helpGroups2.Add(grp2);

                Group grp = new Group();
                grp.Text = groupsJson[index]["name"].ToString();
                grp.Value = groupsJson[index]["id"].ToString();
                grp.ParentId = groupsJson[index]["parent_id"].ToString();
                grp.Count = groupsJson[index]["machines_count"];
                grp.CountChildren = groupsJson[index]["machines_count"];
                helpGroups.Add(grp);
            }

            //creating the tree view with subgroups
            for (int index = 0; index < countArr; index++)
            {
                bool leave = false;
                Group group = new Group();
                String helpName = "";
                string helpParentId = "";
                group = helpGroups2[index];
                helpName = group.Text;
                helpParentId = group.ParentId;
                // The seen set ends the walk on a parent cycle. For A→B→A, seen starts as {A}, B
                // is added and the name becomes "B >> A", then adding A fails and the loop stops.
                // If a parent id matches no group, the id stays unchanged and the next Add fails,
                // which also ends the loop.
                HashSet<string> seen = new HashSet<string> { group.Value };
                while (leave == false)
                {
                    // An empty parent id marks a top-level group, so the walk stops there.
                    if(helpParentId != "" && seen.Add(helpParentId))
                    {
                        for (int l = 0; l < countArr; l ++)
                        {
                            //trying to find parent names to build group name fro example - Europe >> IT >> Sales
                            if(helpGroups[l].Value == helpParentId)
                            {
                                helpName = helpGroups[l].Text + " >> " + helpName;
                                helpParentId = helpGroups[l].ParentId;
                                break;
                            }
                        }
                        
                    }
                    else
                    {
                        group.Text = helpName;
                        leave = true;
                    }
                }
                groups.Add(group);
            }

            // Sorting by full path places each parent just before its children, e.g. "Europe"
            // before "Europe >> IT".
            groups.Sort((x, y) => String.Compare(x.Text, y.Text));

            //Checks if there are any machines in child groups
            if (!Globals.GroupNoChildren) //if set to "All groups" then DISABLE!
            {
                for (int j = 0; j < groups.Count; j++)
                {
                    // ChildrenIds is a semicolon-separated list that starts with the group's own
                    // id. A descendant id is appended only when that descendant has machines.
                    // Example: group 5 with 2 machines and child 7 with 3 machines gives
                    // CountChildren 5 and ChildrenIds "5;7;".
                    groups[j].ChildrenIds = groups[j].Value + ";";
                    for (int k = 0; k < helpGroups.Count; k++)
                    {
                        if (helpGroups[k].ParentId == groups[j].Value)
                        {
                            groups[j].CountChildren += helpGroups[k].Count;

                            if(helpGroups[k].Count > 0)
                                groups[j].ChildrenIds = groups[j].ChildrenIds + helpGroups[k].Value + ";";

                            // The nested loops reach only grandchildren and great-grandchildren,
                            // so deeper levels are not counted.
                            for (int m = 0; m < helpGroups.Count; m++)
                            {
                                if (helpGroups[m].ParentId == helpGroups[k].Value)
                                {
                                    groups[j].CountChildren += helpGroups[m].Count;

                                    if (helpGroups[m].Count > 0)
                                        groups[j].ChildrenIds = groups[j].ChildrenIds + helpGroups[m].Value + ";";

                                    for (int n = 0; n < helpGroups.Count; n++)
                                    {
                                        if (helpGroups[n].ParentId == helpGroups[m].Value)
                                        {
                                            groups[j].CountChildren += helpGroups[n].Count;

                                            if (helpGroups[n].Count > 0)
                                                groups[j].ChildrenIds = groups[j].ChildrenIds + helpGroups[n].Value + ";";
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // This is a new list but holds the same Group objects, so GroupsAll still includes the
            // groups removed below.
            Globals.GroupsAll = new List<Group>(groups);

            //"Groups with machines only" was chosen so it removes "empty" groups
            if (!Globals.GroupZero) 
            {
                // The test uses the total that may include descendants, so an empty parent with
                // machines in its subgroups is kept.
                groups.RemoveAll(x => (x.CountChildren == 0));
            }

            return groups;
        }

    }
}
