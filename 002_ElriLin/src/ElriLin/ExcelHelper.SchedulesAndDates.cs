using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Microsoft.VisualBasic;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ElriLin
{
	public partial class ExcelHelper
	{

		/// <summary>
		/// Same paging rules as FillPolicies: stop on a short page or at totalRecCount, and shrink
		/// the last page so the cap is not passed.
		/// </summary>
		public List<Schedule> FillSchedules()
		{
			// Fill list of schedules to select from
			const int totalRecCount = 1000000; // We can't get total count from api, so use large number          
			// Offsets and the short-page check use this clamped value.
			int apiBatch = Math.Min(totalRecCount, Globals.ApiBatch);

			List<Schedule> schedules = new List<Schedule>();
			string url = "";
			dynamic response = "";
			dynamic responseOut = "";
			int totalCount = 0;
			JArray resArr = JArray.Parse("[]"); // All of the responses are merged into this JArray

			string pageSizeString = "page_size=" + Globals.ApiBatch.ToString();
			string startIndexString = @"&start_index=";
			bool fetch = true; // Not yet fetched all records
			int apiSkip = 0; // Start at first record
			int totalFetchedCount = 0;

			int fetchCount = 0; // Number of records fetched this call
			int apiTotalCount = 0; // Total count reported by the api
			JsonSerializerSettings settings = new JsonSerializerSettings
			{
				NullValueHandling = NullValueHandling.Include,
				MissingMemberHandling = MissingMemberHandling.Ignore
			};

            RestClientInterface restClient = new RestClientInterface();
			while (fetch)
			{
				url = Globals.CloudServer + "/api/v1/schedules?" + pageSizeString + startIndexString + apiSkip.ToString();

				restClient.EndPoint = url;
				restClient.Method = HttpVerb.GET;
				response = JsonConvert.DeserializeObject(restClient.MakeRequest(Globals.Token), settings);
				// Number of records in this api call
				responseOut = response.schedules;
                totalCount = (int)responseOut.Count;

				// Get total count
				apiTotalCount = (int)response["total_count"];

				// Number of records fetched this call
				fetchCount = (int)responseOut.Count;

				// merge this api fetch 
				resArr.Merge(JArray.Parse(responseOut.ToString()));
				// assign offset for next api call = cumulative sum of records fetched
				apiSkip += apiBatch;
				// This running total is later used as the number of merged records to read.
				totalFetchedCount += fetchCount;
				// if fetch count is less than requested, no more available records
				// if number fetched is equal or exceeds to total count, all records are fetched
				if (fetchCount < apiBatch || totalFetchedCount >= totalRecCount)
					fetch = false;

				// Example: 999,900 already fetched with apiBatch 500 asks for page_size=100.
				if (totalRecCount - totalFetchedCount < apiBatch)
				{
					pageSizeString = "page_size=" + (totalRecCount - totalFetchedCount).ToString();
				}
			} // End while fetch

			responseOut = resArr;
			// The loop below indexes resArr up to the total across all pages.
			totalCount = totalFetchedCount;
			// Add properties to schedule info:
			for (int r = 0; r < totalCount; r++)
			{
				Schedule sched = new Schedule
				{
					Text = responseOut[r].name.ToString(),
					Value = responseOut[r].id.ToString(),
				};
				schedules.Add(sched);
			} // End for r over records
			schedules.Sort(delegate (Schedule x, Schedule y)
			{
				return string.Compare(x.Text, y.Text);
			});
			return schedules;
		} // End fill schedules

		/// <summary>
		/// Returns the group ids of one schedule as strings. An empty group_ids array gives an
		/// empty list.
		/// </summary>
		public List<string> GetGroupsForSchedule(string schedId)
		{
			List<string> groups = new List<string>();
			string url = "";
			dynamic response = "";
			dynamic responseOut = "";
			int totalCount = 0;
			JArray recArr = JArray.Parse("[]");

			JsonSerializerSettings settings = new JsonSerializerSettings
			{
				NullValueHandling = NullValueHandling.Include,
				MissingMemberHandling = MissingMemberHandling.Ignore
			};

			// Just need the selected schedule filter info:
			url = Globals.CloudServer + "/api/v1/schedules/" + schedId;

            RestClientInterface restClient = new RestClientInterface();
			restClient.EndPoint = url;
			restClient.Method = HttpVerb.GET;
            response = JsonConvert.DeserializeObject(restClient.MakeRequest(Globals.Token), settings);
			// Number of records in this api call
			responseOut = response.group_ids;
			totalCount = (int)responseOut.Count;
			for (int r = 0; r < totalCount; r++)
			{
				groups.Add(responseOut[r].ToString());
			}
			return groups;
		}

		/// <summary>
		/// Returns an OLE Automation date as text in the current culture, for an Excel cell. When
		/// Globals.UTC is off, ToLocalTime treats a value of unspecified kind as UTC.
		/// </summary>
		public string ParseDateTime(string dt)
		{
			if (Globals.UTC)
				return DateTime.Parse(dt).ToOADate().ToString();
			else

				return DateTime.Parse(dt).ToLocalTime().ToOADate().ToString();
		}
		/// <summary>
		/// Any string longer than 20 characters is read with six fractional digits, e.g.
		/// "2021-03-04 05:06:07.123456" is 26 characters. Otherwise the 19-character form without
		/// fractions is expected. Any other shape throws FormatException.
		/// </summary>
		public string ParseExactDateTime(string dt)
		{
			if (dt.Length > 20)
			{
				if (Globals.UTC)
					return DateTime.ParseExact(dt, "yyyy-MM-dd HH:mm:ss.ffffff", null).ToOADate().ToString();
				else
					return DateTime.ParseExact(dt, "yyyy-MM-dd HH:mm:ss.ffffff", null).ToLocalTime().ToOADate().ToString();
			}
			else
			{
				if (Globals.UTC)
					return DateTime.ParseExact(dt, "yyyy-MM-dd HH:mm:ss", null).ToOADate().ToString();
				else
					return DateTime.ParseExact(dt, "yyyy-MM-dd HH:mm:ss", null).ToLocalTime().ToOADate().ToString();
			}
		}

		/// <summary>
		/// Accepts only the 19-character form "yyyy-MM-dd HH:mm:ss". Anything else throws
		/// FormatException.
		/// </summary>
		public string ParseExactDateTimeShort(string dt)
		{
			if (Globals.UTC)
				return DateTime.ParseExact(dt, "yyyy-MM-dd HH:mm:ss", null).ToOADate().ToString();
			else
				return DateTime.ParseExact(dt, "yyyy-MM-dd HH:mm:ss", null).ToLocalTime().ToOADate().ToString();
		}

		/// <summary>
		/// Unlike the other parsers, this returns display text on a 12-hour clock with AM/PM, not
		/// an OLE Automation date number.
		/// </summary>
		public string ParseDateTimeWebDetection(string dt)
		{
			if (Globals.UTC)
				return DateTime.Parse(dt).ToString("yyyy-MM-dd hh:mm tt");
			else
				return DateTime.Parse(dt).ToLocalTime().ToString("yyyy-MM-dd hh:mm tt");
		}

	}
}
