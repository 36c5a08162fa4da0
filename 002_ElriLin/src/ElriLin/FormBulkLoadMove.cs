using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace ElriLin
{
    /// <summary>
    /// Moves endpoints to groups from a list, pasted or loaded from a text or CSV file, of computer name and
    /// target group a line; each endpoint found moves to its group, and the names or groups not found are reported.
    /// </summary>
    public partial class FormBulkLoadMove : Form
    {
        MessageWindow Message = new MessageWindow();

        public FormBulkLoadMove()
        {
            InitializeComponent();
        }

        private void ButtonLoad_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog { Filter = "Text or CSV files (*.txt;*.csv)|*.txt;*.csv|All files (*.*)|*.*" })
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                    try
                    {
                        textBoxList.Text = File.ReadAllText(dialog.FileName);
                    }
                    catch (Exception ex)
                    {
                        Message.MessageBox(ex.Message, "Error", Globals.MessageType.Error);
                    }
            }
        }

        private void ButtonMove_Click(object sender, EventArgs e)
        {
            // A line is: computer name, then a tab (as pasted from Excel), comma or semicolon, then the group
            List<string[]> rows = textBoxList.Lines.Select(l => l.Split(new[] { '\t', ',', ';' }, 2).Select(s => s.Trim()).ToArray())
                .Where(r => r[0] != "").ToList();
            // Blank lines and lines with an empty name part were dropped above, so zero rows means
            // there is nothing to move.
            if (rows.Count == 0)
            {
                Message.MessageBox("Please paste or load a list of computer names and their target groups, one endpoint a line: name, group.", "No endpoints", Globals.MessageType.Information);
                return;
            }
            try
            {
                // FillGroups keeps every group, empty ones too, in Globals.GroupsAll
                new ExcelHelper().FillGroups();
                // This is a lookup rather than a dictionary: names are compared ignoring case, and
                // when several endpoints share a name, all of them move.
                ILookup<string, JObject> byName = FormDeleteEndpoints.GetMachines().ToLookup(m => (string)m["name"], StringComparer.OrdinalIgnoreCase);
                Dictionary<string, List<string>> moves = new Dictionary<string, List<string>>();
                List<string> namesNotFound = new List<string>();
                List<string> groupsNotFound = new List<string>();
                foreach (string[] row in rows)
                {
                    // A line with no separator gives an empty group, reported as none given. If
                    // several groups end in the same name, the first in Globals.GroupsAll wins.
                    string groupName = row.Length > 1 ? row[1] : "";
                    // A group is named by its full path ("Parent >> Child") or by its own name
                    Group group = Globals.GroupsAll.FirstOrDefault(g => string.Equals(g.Text, groupName, StringComparison.OrdinalIgnoreCase)
                        || g.Text.EndsWith(" >> " + groupName, StringComparison.OrdinalIgnoreCase));
                    // An unknown name is reported without checking its group, so each line lands
                    // in one list at most.
                    if (!byName.Contains(row[0]))
                        namesNotFound.Add(row[0]);
                    else if (group == null)
                        groupsNotFound.Add(groupName == "" ? "(none given for " + row[0] + ")" : groupName);
                    else
                    {
                        // Ids are collected per group id, so each target group takes one request.
                        if (!moves.ContainsKey(group.Value)) moves[group.Value] = new List<string>();
                        moves[group.Value].AddRange(byName[row[0]].Select(m => (string)m["id"]));
                    }
                }
                // An exception here stops the remaining requests; groups already posted stay
                // moved, and only the error is shown.
                foreach (KeyValuePair<string, List<string>> move in moves)
                {
                    JObject postData = new JObject(new JProperty("group_id", move.Key), new JProperty("machine_ids", new JArray(move.Value)));
                    new RestClientInterface(Globals.CloudServer + "/api/v1/machines/move", HttpVerb.POST, postData.ToString()).MakeRequest(Globals.Token);
                }
                // This counts the ids sent, so a name listed twice counts twice.
                string text = moves.Values.Sum(ids => ids.Count) + " endpoints moved.";
                if (namesNotFound.Count > 0) text += "\r\nComputer names not found: " + string.Join(", ", namesNotFound);
                if (groupsNotFound.Count > 0) text += "\r\nGroups not found: " + string.Join(", ", groupsNotFound.Distinct());
                Message.MessageBox(text, "Move Endpoints", namesNotFound.Count + groupsNotFound.Count > 0 ? Globals.MessageType.Warning : Globals.MessageType.Information);
            }
            catch (Exception ex)
            {
                Message.MessageBox(ex.Message, "Error", Globals.MessageType.Error);
            }
        }
    }
}
