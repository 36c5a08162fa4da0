/*
 * Pulls every policy from the cloud server's policies API one page at a time and returns them as
 * name and id pairs sorted by name. Each GET carries Globals.Token and a page size from
 * Globals.ApiBatch, and the policies array of each response is merged into one JArray. Paging ends
 * on a short page or once a million policies have arrived, and the merged entries then become
 * Policy objects.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace ElriLin
{
  
    public partial class ExcelHelper
    {
        public List<Policy> FillPolicies()
        {
            List<Policy> policies = new List<Policy>();
            int MAX_PCOUNT = 1000000;
            int PAGE_SIZE = Globals.ApiBatch;

            if (MAX_PCOUNT < PAGE_SIZE)
            {
                PAGE_SIZE = MAX_PCOUNT;
            }

            string nextPage = "";
            dynamic body = "";
            dynamic parsed_body = "";
            int policyCount = 0;
            JArray allData = JArray.Parse("[]");
            string pageSizeString = "page_size=" + Globals.ApiBatch;
            string startIndexString = "&start_index=";
            var nextCall = true;
            var start_index = 0;

            int responseCount = 0;
            int total_count = 0;
            int receivedCount = 0;

            var jsonSerializerSettings = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Include,
                MissingMemberHandling = MissingMemberHandling.Ignore
            };

            RestClientInterface restClient = new RestClientInterface();
            while (nextCall)
            {

                nextPage = Globals.CloudServer + "/api/v1/policies?" + pageSizeString + startIndexString + start_index;

                restClient.EndPoint = nextPage;
                restClient.Method = HttpVerb.GET;
                string response = restClient.MakeRequest(Globals.Token).ToString();

                parsed_body = JsonConvert.DeserializeObject(response, jsonSerializerSettings);
                body = parsed_body.policies;
                policyCount = body.Count;
                total_count = (int)parsed_body["total_count"];
                responseCount = body.Count;
                allData.Merge(JArray.Parse(body.ToString()));



                // The offset advances by the full page size rather than by the count received, so
                // with a page size of 500 the requests ask for indices 0, 500, 1000 and so on.
                start_index = start_index + PAGE_SIZE;
                receivedCount = receivedCount + responseCount;



                // A page shorter than the page size marks the end; when the total is an exact
                // multiple of the page size, one more request returns zero items and that stops
                // the loop.
                if (((responseCount < PAGE_SIZE) || receivedCount >= MAX_PCOUNT))
                {
                    nextCall = false;
                }

                // if there are less policies than payload batch then adjust value to get 
                // only the policies you need
                if (MAX_PCOUNT - receivedCount < PAGE_SIZE)
                {
                    // Shrinks the last request to what remains under the cap, so 999,800 received
                    // with pages of 500 asks for page_size=200.
                    pageSizeString = "page_size=" + (MAX_PCOUNT - receivedCount);
                }

 
            }



            body = allData;
            policyCount = receivedCount;
            for (int i = 0; i < policyCount; i++)
            {

                // Each merged entry's name becomes the display text and its id becomes the value.
                var policy = new Policy
                {
                    Text = body[i].name.ToString(),
                    Value = body[i].id.ToString()
                };

                policies.Add(policy);
            }
            // Sort the data by name.
            policies.Sort(delegate (Policy x,
              Policy y)
            { return string.Compare(x.Text,
              y.Text); });

            return policies;
        }

    }
}
