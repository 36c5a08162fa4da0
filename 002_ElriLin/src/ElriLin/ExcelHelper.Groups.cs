using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ElriLin
{
    public partial class ExcelHelper
    {
        /// <summary>
        /// Pulls every group page by page, builds full "Parent &gt;&gt; Child" names, can add the
        /// machine counts of descendants, and saves the whole list to Globals.GroupsAll before
        /// empty groups are filtered out.
        /// </summary>
        public List<Group> FillGroups()
        {
            // Maximum total of groups the tool will download during an API data pull.
            int maxCount = 1000000;

            //determine batch size from the user defined batch size in the UI.
            int batch = Globals.ApiBatch;

            // If the max count of how many groups to fetch is not greater than the batch size,
            // set the batchsize to equal the max count.
            if (maxCount <= batch) batch = maxCount;

            List<Group> groups = new List<Group>();

            string uri = "";
            dynamic response = "";
            dynamic responseAll = "";
            int count = 0;
            //Create empty json array for mergeing arrays of incremental responses.
            Newtonsoft.Json.Linq.JArray responseAllJSArray = Newtonsoft.Json.Linq.JArray.Parse("[]");

            string pageSizeString = "page_size=" + Globals.ApiBatch.ToString();
            string startIndexString = "&start_index=";
            bool fetch = true;
            int offset = 0;
            int countPage = 0;
            int countPageTemp = 0;
            int fetchedCount = 0;

            //deserialize inconming JSON
            Newtonsoft.Json.JsonSerializerSettings settings = new Newtonsoft.Json.JsonSerializerSettings
            {
                NullValueHandling = Newtonsoft.Json.NullValueHandling.Include,
                MissingMemberHandling = Newtonsoft.Json.MissingMemberHandling.Ignore
            };

            // Create instance of RestClient interface for pulling data off the cloud API.
            RestClientInterface RestCli = new RestClientInterface();

            // The loop stops when a page has fewer items than batch, or when the running total
            // reaches maxCount. Example: batch 500 and 1200 groups gives requests at offsets 0,
            // 500 and 1000. The third returns 200, which is under 500, so the loop stops. If the
            // total is an exact multiple of batch, one more request is made and it comes back
            // empty.
            while (fetch)
            {
                //Set URI for API pull
                //Apply count and offset options to the uri.
                //Set response to resulting API pull.                
                uri = Globals.CloudServer + "/api/v1/groups?" + pageSizeString + startIndexString + offset.ToString();
                RestCli.EndPoint = uri;
                RestCli.Method = HttpVerb.GET;
                response = Newtonsoft.Json.JsonConvert.DeserializeObject(RestCli.MakeRequest(Globals.Token).ToString(), settings);

                //Groups contained in the current API response
                responseAll = response.groups;

                //Set count to the count of groups in the API response
                count = (int)responseAll.Count;

                //set temp count to the total count value in the response
                countPageTemp = (int)response["total_count"];

                //Number of groups fetched by the current response. This will be compared
                //against the batch size to know if the API response was fewer than the requested number of groups.
                countPage = (int)responseAll.Count;

                //Store API response in JArray for final output reorganization.
                responseAllJSArray.Merge(Newtonsoft.Json.Linq.JArray.Parse(responseAll.ToString()));

                // The offset grows by the requested batch, not by the number of items returned.
                offset = offset + batch;

                //Running total of groups fetched from all pulls.
                fetchedCount = fetchedCount + countPage;

                //  If a response count is less than the batch size, there is no more data to pull from the Nebula Cloud.
                //  Also stop once the total fetched reaches the max count.
                if ((countPage < batch) || (fetchedCount >= maxCount))
                    fetch = false;


                // Check if the next iteration of gropus to pull is less than the batch size. If that is the case set the new page size smaller.
                // This will avoid fetching more groups than the max count.
                if (maxCount - fetchedCount < batch) pageSizeString = "page_size=" + (maxCount - fetchedCount).ToString();
            }//end while loop
            // From here responseAll is the merged array of all pages, indexed 0 to fetchedCount -
            // 1.
            responseAll = responseAllJSArray;

            // Each group is built twice. Entries in groupsNamed get their Text replaced by the
            // full path. Entries in groupsTemp keep the short name, so each ancestor adds only its
            // own name.
            var groupsTemp = new List<Group>();
            var groupsNamed = new List<Group>();

            for (int ctGroups = 0; ctGroups < fetchedCount; ctGroups++)
            {
                Group groupTemp = new Group();

                groupTemp.Text = responseAll[ctGroups].name.ToString();
                groupTemp.Value = responseAll[ctGroups].id.ToString();
                groupTemp.ParentId = responseAll[ctGroups].parent_id.ToString();
                // Count and CountChildren both start at the group's own machine count.
                // CountChildren later gets descendant counts added on top.
                groupTemp.Count = responseAll[ctGroups].machines_count;
                groupTemp.CountChildren = responseAll[ctGroups].machines_count;
                groupTemp.Policy = responseAll[ctGroups].policy_name.ToString();

                groupsNamed.Add(groupTemp);
                groupTemp = new Group();

                //Separate copy used for parent lookups, so renaming groups does not alter the lookup names.
                groupTemp.Text = responseAll[ctGroups].name.ToString();
                groupTemp.Value = responseAll[ctGroups].id.ToString();
                groupTemp.ParentId = responseAll[ctGroups].parent_id.ToString();
                groupTemp.Count = responseAll[ctGroups].machines_count;
                groupTemp.CountChildren = responseAll[ctGroups].machines_count;
                groupTemp.Policy = responseAll[ctGroups].policy_name.ToString();

                groupsTemp.Add(groupTemp);
            }//end for ctGroups
            for (int ctGroups = 0; ctGroups < fetchedCount; ctGroups++)
            {
                Boolean reachedRoot = false;
                Group tempGroup = new Group();
                string GroupName = "";
                string parentID = "";
                tempGroup = groupsNamed[ctGroups];
                GroupName = tempGroup.Text;
                parentID = tempGroup.ParentId;
                // seen holds the group's own id and every ancestor visited so far. A parent id
                // that repeats, as in a cycle, ends the walk instead of looping forever.
                var seen = new HashSet<string> { tempGroup.Value };
                while (!reachedRoot)
                {
                    // If no fetched group matches parentID, it stays the same, so the next
                    // seen.Add fails and the walk ends with the path built so far. An empty
                    // ParentId also ends the walk.
                    if (parentID != "" && seen.Add(parentID))
                    {
                        // We aren't at the root of the tree. Find group one level up, prepend the name and reset loop.
                        for (int i = 0; i < fetchedCount; i++)
                        {
                            if (groupsTemp[i].Value == parentID)
                            {
                                // Example: Sales under IT under Europe becomes "Europe >> IT >>
                                // Sales".
                                GroupName = groupsTemp[i].Text + " >> " + GroupName;
                                parentID = groupsTemp[i].ParentId;
                                break;
                            }
                        }
                    }
                    else
                    {
                        //We've reached the root of the tree (or a parent not fetched or already seen) and have a full Parent >> Child >> Grandchild entry. Save/update it and move to next group.
                        tempGroup.Text = GroupName;
                        reachedRoot = true;
                    }
                }//end while !reachedRoot

                //Add fully qualifed name tempGroup to List<> structure, groups.
                groups.Add(tempGroup);

            }//end for ctGroups

            // Sorting on the full path places each parent just before its own children, because
            // "Europe" sorts before "Europe >> IT".
            groups.Sort(delegate (Group x, Group y)
            {
                return string.Compare(
                    x.Text, y.Text
                );
            });

            // Only children, grandchildren and great-grandchildren are added. Levels deeper than
            // that are not counted. ChildrenIds starts with the group's own id and lists,
            // separated by ";", only the descendants that have machines. Example: group 5 with
            // child 8 (3 machines) and child 9 (0 machines) gives "5;8;", and CountChildren
            // becomes its own count + 3.
            if (!Globals.GroupNoChildren)
            {
                for (int i1 = 0; i1 < groups.Count; i1++)
                {
                    groups[i1].ChildrenIds = groups[i1].Value + ";";

                    for (int i2 = 0; i2 < groupsTemp.Count; i2++)
                    {
                        if (groupsTemp[i2].ParentId == groups[i1].Value)
                        {
                            groups[i1].CountChildren = groups[i1].CountChildren + groupsTemp[i2].Count;
                            if (groupsTemp[i2].Count > 0)
                            {

                                groups[i1].ChildrenIds = groups[i1].ChildrenIds + groupsTemp[i2].Value + ";";

                            }//end if groupTemp.Count > 0

                            for (int i3 = 0; i3 < groupsTemp.Count; i3++)
                            {
                                if (groupsTemp[i3].ParentId == groupsTemp[i2].Value)
                                {
                                    groups[i1].CountChildren = groups[i1].CountChildren + groupsTemp[i3].Count;
                                    if (groupsTemp[i3].Count > 0)
                                    {
                                        groups[i1].ChildrenIds = groups[i1].ChildrenIds + groupsTemp[i3].Value + ";";
                                    }//end if group.Count > 0

                                    for (int i4 = 0; i4 < groupsTemp.Count; i4++)
                                    {
                                        if (groupsTemp[i4].ParentId == groupsTemp[i3].Value)
                                        {
                                            groups[i1].CountChildren = groups[i1].CountChildren + groupsTemp[i4].Count;
                                            if (groupsTemp[i4].Count > 0)
                                            {
                                                groups[i1].ChildrenIds = groups[i1].ChildrenIds + groupsTemp[i4].Value + ";";

                                            }//end if group.Count > 0
                                        }//end if groupsTemp[i4].ParentId = groupsTemp[i3].Value
                                    }//end for (int i4...

                                }//end if grouspTemp[i3].ParentId == groupsTemp[i2].Value 
                            }//end for(int i3...
                        }//end if groupsTemp[i2].ParentId == groups[i1].Value  
                    }//end for int i2...

                }//end for (int i1...
            }//end if (!Globals.GroupNoChildren)

            // The copy is a new list, but it holds the same Group objects as groups.
            Globals.GroupsAll = new List<Group>(groups);
            // When GroupNoChildren is set, CountChildren is only the group's own count, so this
            // filter uses the group's own machines alone.
            if (!Globals.GroupZero) { groups.RemoveAll(g => g.CountChildren == 0); }

            return groups;
        }//end public List<Group> FillGroups
    }//end public class ExcelHelper
}//end namespace ElriLin
