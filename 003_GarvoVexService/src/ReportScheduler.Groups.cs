/*
 * Builds the list of machine groups from the management server's groups API, giving each group a
 * full path name made of its ancestors' names, a machine total, and a list of group ids that hold
 * its machines. FillGroups fetches and parses the JSON, builds the paths against an untouched copy
 * of the groups, and sorts by path. Unless GroupNoChildren is set, it then adds descendant counts
 * and ids. It stores every group in GroupsAll and, unless GroupZero is set, drops groups whose
 * total is zero.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;

using PivotTableDemo;
using Group = ElriLin.Group;

namespace GarvoVex.Service
{
    partial class ReportScheduler
    {
        public List<Group> FillGroups()
        {
            List<Group> groups = new List<Group>();

            string url = "";
            dynamic result = "";
            dynamic json = "";

            int resultCount = 0;

            var jsonSettings = new Newtonsoft.Json.JsonSerializerSettings();
            jsonSettings.NullValueHandling = Newtonsoft.Json.NullValueHandling.Include;
            jsonSettings.MissingMemberHandling = Newtonsoft.Json.MissingMemberHandling.Ignore;

            var client = new ElriLin.RestClientInterface();

            url = ManagementServer + "/api/v1/groups";
            client.EndPoint = url;
            client.Method = ElriLin.HttpVerb.GET;
            // Token is passed with the GET; the response text is parsed next, and its "groups"
            // member is indexed as an array.
            var jsList = client.MakeRequest(Token).ToString();

            json = Newtonsoft.Json.JsonConvert.DeserializeObject(jsList, jsonSettings);
            result = json["groups"];

            resultCount = (int)result.Count;

            List<Group> groupsParents = new List<Group>();
            List<Group> groupsToScan = new List<Group>();
            // Two equal but separate Group objects are made per entry. The groupsParents copy is
            // renamed to its full path, while the groupsToScan copy keeps the short name and
            // serves as the lookup table, so path building never picks up an ancestor that was
            // already renamed.
            for (int i = 0; i < resultCount; i++)
            {
                Group grOne = new Group();
                grOne.Text = result[i].name.ToString();
                grOne.Value = result[i].id.ToString();
                grOne.ParentId = result[i].parent_id.ToString();
                grOne.Count = result[i].machines_count;
                // CountChildren starts at the group's own machine count; descendant counts are
                // added later.
                grOne.CountChildren = result[i].machines_count;
                groupsParents.Add(grOne);

                grOne = new Group();
                grOne.Text = result[i].name.ToString();
                grOne.Value = result[i].id.ToString();
                grOne.ParentId = result[i].parent_id.ToString();
                grOne.Count = result[i].machines_count;
                grOne.CountChildren = result[i].machines_count;
                groupsToScan.Add(grOne);

            }

            //// построение группами дочерних - по имени
            for (int i = 0; i < resultCount; i++)
            {
                bool flag = false;
                Group gr = new Group();
                string tmpName = "";
                string parent = "";
                gr = groupsParents[i];
                tmpName = gr.Text;
                parent = gr.ParentId;
                // Walks up the parent chain, prefixing each ancestor's short name. For example,
                // with A (id 1, no parent), B (id 2, parent 1) and C (id 3, parent 2), C becomes
                // "A >> B >> C". The walk ends on an empty ParentId, or when a parent id matches
                // no group, since next then stays empty.
                while (!flag)
                {
                    if (parent != "")
                    {
                        string next = "";
                        for (int ii = 0; ii < resultCount; ii++)
                        {
                            if (groupsToScan[ii].Value == parent)
                            {
                                tmpName = groupsToScan[ii].Text + " >> " + tmpName;
                                next = groupsToScan[ii].ParentId;
                                break;
                            }
                        }
                        parent = next;
                    }
                    else
                    {
                        gr.Text = tmpName;
                        flag = true;
                    }
                }
                groups.Add(gr);
            }

            // Sorted by full path with the culture-sensitive string.Compare.
            groups.Sort(delegate (Group x, Group y)
            {
                return string.Compare(x.Text, y.Text);
            });

            if (!GroupNoChildren)
            {
                for (int j = 0; j < groups.Count; j++)
                {
                    // ChildrenIds always starts with the group's own id; descendants are appended
                    // only if they have machines. Continuing the example with counts A=5, B=0,
                    // C=3, A ends with CountChildren 8 and ChildrenIds "1;3;".
                    groups[j].ChildrenIds = groups[j].Value + ";";
                    for (int child = 0; child < groupsToScan.Count; child++)
                    {
                        if (groupsToScan[child].ParentId == groups[j].Value)
                        {
                            groups[j].CountChildren += groupsToScan[child].Count;

                            if (groupsToScan[child].Count > 0)
                                groups[j].ChildrenIds += groupsToScan[child].Value + ";";

                            for (int grandchild = 0; grandchild < groupsToScan.Count; grandchild++)
                            {
                                if (groupsToScan[grandchild].ParentId == groupsToScan[child].Value)
                                {
                                    groups[j].CountChildren += groupsToScan[grandchild].Count;

                                    if (groupsToScan[grandchild].Count > 0)
                                        groups[j].ChildrenIds += groupsToScan[grandchild].Value + ";";

                                    // Levels below the grandchild come from IsBelow, which matches
                                    // groups at any depth under it.
                                    for (int descendant = 0; descendant < groupsToScan.Count; descendant++)
                                    {
                                        if (IsBelow(groupsToScan[descendant].ParentId, groupsToScan[grandchild].Value))
                                        {
                                            groups[j].CountChildren += groupsToScan[descendant].Count;

                                            if (groupsToScan[descendant].Count > 0)
                                                groups[j].ChildrenIds += groupsToScan[descendant].Value + ";";
                                        }
                                    }
                                }
                            }
                        }
                    }
                }//for (int j = 0; j < groups.Count; j++)
            }

            // GroupsAll keeps every group, zero totals included; it is a new list holding the same
            // Group objects as the one returned.
            GroupsAll = new List<Group>(groups);

            if (!GroupZero)
            {
                // With GroupNoChildren set, CountChildren is only the group's own count, so this
                // drops any group with no machines of its own.
                groups.RemoveAll(x => x.CountChildren == 0);
            }

            return groups;

            // a group whose parent is the id or lies below it, at any depth
            bool IsBelow(string parentId, string id)
            {
                Group up = groupsToScan.Find(x => x.Value == parentId);
                // Recursion stops once parentId equals id, or when no group has parentId as its
                // Value, as at a group with no parent.
                return parentId == id || up != null && IsBelow(up.ParentId, id);
            }
        }
    }
}
