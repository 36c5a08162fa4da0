/*
 * Routes the add-in's ribbon clicks to the forms that import, report on or change data. Nearly
 * every handler first calls CheckIfLoggedIn and returns at once when it is false, so no form opens
 * and no usage event is sent. Many handlers then record a usage event by blocking on
 * Globals.Analytics.TrackEvent and open a form: some endpoint actions use Show and return at once,
 * while most others use ShowDialog and wait. The per-endpoint import helpers instead call the
 * form's GetData. Several ribbon controls share one helper, so a change to that helper affects
 * every control that reaches it. The per-endpoint imports and the executive summary also require
 * named worksheets to exist, and exceptions inside the try blocks are shown to the user rather
 * than propagated.
 */
using System;
using System.Diagnostics;
using System.Net.Http;
using ObroVik.MSO;
using DataTable = System.Data.DataTable;

namespace ElriLin
{
    public partial class AddinModule : OBDELIXAddinModule
    {
        /// <summary>
        /// The only handler here that skips the login check. It passes the question text to
        /// DeleteOldSheets, which decides what follows from the user's answer.
        /// </summary>
        private void ObdelixRibbonButtonResetWorksheets_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            DeleteOldSheets("Do you want to delete all the worksheets with data imported from Draberia?");
        }

        private void ObdelixRibbonButtonThreats_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            // An early return on a failed login check is the pattern every other handler below
            // repeats. No usage event is recorded for the detections import.
            if (!CheckIfLoggedIn()) return;
            GetDetectionsData();
        }

        private void GetDetectionsData()
        {
            try
            {
                // The using block disposes the form once ShowDialog returns, which happens only
                // after the user closes it, so the form must not be used after this statement.
                using (FormImportDetections form = new FormImportDetections())
                    form.ShowDialog();
            }
            catch (Exception ex)
            {
                // Joins the message and stack trace with no separator and swallows the exception,
                // so the ribbon callback returns normally. The same handling repeats in each catch
                // below.
                Message.MessageBox(ex.Message + ex.StackTrace, "Error", Globals.MessageType.Error);
            }
        }

        /// <summary>
        /// Three controls reach GetEndpointsData: Agents, the Endpoints split button and the
        /// Endpoints button. They therefore stay identical only as long as they keep calling the
        /// same helper.
        /// </summary>
        private void ObdelixRibbonButtonAgents_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            if (!CheckIfLoggedIn()) return;
            GetEndpointsData();
        }

        private void GetEndpointsData()
        {
            try
            {
                FormImportEndpoints form = new FormImportEndpoints();
                // ShowDialog blocks here until the user closes the import form. No usage event is
                // sent on this path.
                form.ShowDialog();
            }
            catch (Exception ex)
            {
                Message.MessageBox(ex.Message + ex.StackTrace, "Error", Globals.MessageType.Error);
            }
        }

        private void ObdelixRibbonSplitButtonEndpoints_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            if (!CheckIfLoggedIn()) return;
            GetEndpointsData();
        }

        private void ObdelixRibbonButtonEndpoints_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            if (!CheckIfLoggedIn()) return;
            GetEndpointsData();
        }

        /// <summary>
        /// Its body matches ObdelixRibbonButtonDeleteEndpoints_OnClick further down, and both log
        /// the same "Delete" event, so an edit to one usually belongs in the other.
        /// </summary>
        private void ObdelixRibbonButtonDeleteEndpoints2_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            if (!CheckIfLoggedIn()) return;
            // Reading Result blocks until the analytics request finishes. If the task faults,
            // Result throws an AggregateException, which the catch reports and which also keeps
            // the form from opening.
            try
            {
                // Send Stats
                HttpResponseMessage response = Globals.Analytics.TrackEvent("Endpoints", "Action", "Delete").Result;

                FormDeleteEndpoints form = new FormDeleteEndpoints();
                // Show opens the form modelessly and returns immediately, so this handler ends
                // while the delete form stays open.
                form.Show();
            }
            catch (Exception ex)
            {
                Message.MessageBox(ex.Message + ex.StackTrace, "Error", Globals.MessageType.Error);
            }
        }

        /// <summary>
        /// Same body as ObdelixRibbonButtonDelDupEndpoints2_OnClick below: it logs "Duplicate"
        /// under Endpoints, then shows the form modelessly.
        /// </summary>
        private void ObdelixRibbonButtonDelDupEndpoints_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            if (!CheckIfLoggedIn()) return;
            try
            {
                // Send Stats
                HttpResponseMessage response = Globals.Analytics.TrackEvent("Endpoints", "Action", "Duplicate").Result;

                FormDuplicateEndpoints form = new FormDuplicateEndpoints();
                form.Show();
            }
            catch (Exception ex)
            {
                Message.MessageBox(ex.Message + ex.StackTrace, "Error", Globals.MessageType.Error);
            }
        }

        /// <summary>
        /// Logs "DeleteByName" under the Endpoints category, then opens the bulk delete form
        /// modelessly like the other endpoint removal actions.
        /// </summary>
        private void ObdelixRibbonButtonDeleteByNames_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            if (!CheckIfLoggedIn()) return;
            try
            {
                // Send Stats
                HttpResponseMessage response = Globals.Analytics.TrackEvent("Endpoints", "Action", "DeleteByName").Result;

                FormBulkDeleteEndpointsByName form = new FormBulkDeleteEndpointsByName();
                form.Show();
            }
            catch (Exception ex)
            {
                Message.MessageBox(ex.Message + ex.StackTrace, "Error", Globals.MessageType.Error);
            }
        }

        /// <summary>
        /// Logs "Status" before opening the action form. Because Show does not wait, the event is
        /// counted when the form opens, not when an action is taken.
        /// </summary>
        private void ObdelixRibbonButtonsStatusActions_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            if (!CheckIfLoggedIn()) return;
            try
            {
                // Send Stats
                HttpResponseMessage response = Globals.Analytics.TrackEvent("Endpoints", "Action", "Status").Result;

                FormTakeActionEndpoints form = new FormTakeActionEndpoints();
                form.Show();
            }
            catch (Exception ex)
            {
                Message.MessageBox(ex.Message + ex.StackTrace, "Error", Globals.MessageType.Error);
            }
        }

        /// <summary>
        /// Same body as ObdelixRibbonButtonMoveEndpoints2_OnClick. Unlike the delete and duplicate
        /// actions, it opens its form modally, so this handler waits until the move form closes.
        /// </summary>
        private void ObdelixRibbonButtonMoveEndpoints_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            if (!CheckIfLoggedIn()) return;

            try
            {
                // Send Stats
                HttpResponseMessage response = Globals.Analytics.TrackEvent("Endpoints", "Action", "Move").Result;

                FormBulkLoadMove form = new FormBulkLoadMove();
                form.ShowDialog();
            }
            catch (Exception ex)
            {
                Message.MessageBox(ex.Message + ex.StackTrace, "Error", Globals.MessageType.Error);
            }
        }

        private void ObdelixRibbonButtonApplications_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            if (!CheckIfLoggedIn()) return;

            // The import runs only when a worksheet named "Endpoint Data" exists. Otherwise an
            // information box names the report to run first, and no event is tracked.
            if (WorksheetExists("Endpoint Data"))
            {
                // Send Stats
                HttpResponseMessage response = Globals.Analytics.TrackEvent("Endpoints", "Import", "Software Installed").Result;

                // The tracking call above sits outside any try block in this handler, so an
                // exception from it leaves the click handler before GetApplicationData is reached.
                GetApplicationData();
            }
            else
                Message.MessageBox("Please run \"Endpoint Computers - Import Data or Generate Reports\" before running this report. That will identify the endpoints to import software installed data.", "",
                    Globals.MessageType.Information);
        }

        private void GetApplicationData()
        {
            try
            {
                // GetData is called on a form that this code never shows. What is displayed or
                // imported is left to that method, and its exceptions are reported by the catch
                // below.
                FormImportSoftwareInstalled form = new FormImportSoftwareInstalled();
                form.GetData();
            }
            catch (Exception ex)
            {
                Message.MessageBox(ex.Message + ex.StackTrace, "Error", Globals.MessageType.Error);
            }
        }

        private void ObdelixRibbonButtonUpdates_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            if (!CheckIfLoggedIn()) return;

            // Same shape as the software import: the "Endpoint Data" gate, tracking outside a try,
            // then a GetData-driven import. Only the event label and the message text differ.
            if (WorksheetExists("Endpoint Data"))
            {
                //Send Stats
                HttpResponseMessage response = Globals.Analytics.TrackEvent("Endpoints", "Import", "Updates Installed").Result;

                GetUpdatesData();
            }
            else
                Message.MessageBox("Please run \"Endpoint Computers - Import Data or Generate Reports\" before running this report. That will identify the endpoints to import updates installed data.", "",
                    Globals.MessageType.Information);
        }

        private void GetUpdatesData()
        {
            try
            {
                FormImportUpdatesInstalled form = new FormImportUpdatesInstalled();
                form.GetData();
            }
            catch (Exception ex)
            {
                Message.MessageBox(ex.Message + ex.StackTrace, "Error", Globals.MessageType.Error);
            }
        }

        private void ObdelixRibbonButtonScanResults_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            if (!CheckIfLoggedIn()) return;

            // Same gate and order as the updates import, with "Scan Results" as the tracked label.
            if (WorksheetExists("Endpoint Data"))
            {
                // Send Stats
                HttpResponseMessage response = Globals.Analytics.TrackEvent("Endpoints", "Import", "Scan Results").Result;

                GetScanResultsData();
            }
            else
                Message.MessageBox("Please run \"Endpoint Computers - Import Data or Generate Reports\" before running this report. That will identify the endpoints to import scan results data.", "",
                    Globals.MessageType.Information);
        }

        private void GetScanResultsData()
        {
            try
            {
                FormImportScanResults form = new FormImportScanResults();
                form.GetData();
            }
            catch (Exception ex)
            {
                Message.MessageBox(ex.Message + ex.StackTrace, "Error", Globals.MessageType.Error);
            }
        }

        private void ObdelixRibbonButtonAgentInfo_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            if (!CheckIfLoggedIn()) return;

            if (WorksheetExists("Endpoint Data"))
            {
                // Here the import runs before the tracking call, the reverse of the three handlers
                // above. GetAgentInfoData catches its own exceptions, so the "Agent Information"
                // event is sent even when the import failed.
                GetAgentInfoData();

                // Send Stats
                HttpResponseMessage response = Globals.Analytics.TrackEvent("Endpoints", "Import", "Agent Information").Result;
            }
            else
                Message.MessageBox(
                    "Please run \"Endpoint Computers - Import Data or Generate Reports\" before running this report. That will identify the endpoints to import agent information data.", "",
                    Globals.MessageType.Information);
        }

        private void GetAgentInfoData()
        {
            try
            {
                FormImportAgentInfo form = new FormImportAgentInfo();
                form.GetData();
            }
            catch (Exception ex)
            {
                Message.MessageBox(ex.Message + ex.StackTrace, "Error", Globals.MessageType.Error);
            }
        }

        private void ObdelixRibbonButtonAssetInfo_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            if (!CheckIfLoggedIn()) return;

            if (WorksheetExists("Endpoint Data"))
            {
                // Uses the agent information order: import first, then the "Asset Information"
                // event. The event is sent whether or not GetAssetInfoData hit an error.
                GetAssetInfoData();

                // Send Stats
                HttpResponseMessage response = Globals.Analytics.TrackEvent("Endpoints", "Import", "Asset Information").Result;
            }
            else
                Message.MessageBox(
                    "Please run \"Endpoint Computers - Import Data or Generate Reports\" before running this report. That will identify the endpoints to import detailed asset information data.", "",
                    Globals.MessageType.Information);
        }

        private void GetAssetInfoData()
        {
            try
            {
                FormImportAssetInfo form = new FormImportAssetInfo();
                form.GetData();
            }
            catch (Exception ex)
            {
                Message.MessageBox(ex.Message + ex.StackTrace, "Error", Globals.MessageType.Error);
            }
        }

        /// <summary>
        /// The Suspicious Activity split button and import button both reach this helper. The event
        /// is logged inside the try, so a failed tracking request is reported and also keeps the
        /// form from opening.
        /// </summary>
        private void GetSuspiciousData()
        {
            try
            {
                // Send Stats
                HttpResponseMessage response = Globals.Analytics.TrackEvent("Suspicious Activity", "Import", "Data").Result;

                FormImportSuspicious form = new FormImportSuspicious();
                form.ShowDialog();
            }
            catch (Exception ex)
            {
                Message.MessageBox(ex.Message + ex.StackTrace, "Error", Globals.MessageType.Error);
            }
        }

        private void ObdelixRibbonSplitButtonSuspiciousActivity_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            if (!CheckIfLoggedIn()) return;

            GetSuspiciousData();
        }

        private void ObdelixRibbonButtonImportSuspiciousActivity_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            if (!CheckIfLoggedIn()) return;

            GetSuspiciousData();
        }

        /// <summary>
        /// Logs the "Close" action under "Suspicious Activity", then waits modally for the bulk
        /// close form to be dismissed.
        /// </summary>
        private void ObdelixRibbonButtonCloseIncidents_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            if (!CheckIfLoggedIn()) return;
            try
            {
                // Send Stats
                HttpResponseMessage response = Globals.Analytics.TrackEvent("Suspicious Activity", "Close", "Data").Result;

                FormBulkCloseIncidents form = new FormBulkCloseIncidents();
                form.ShowDialog();
            }
            catch (Exception ex)
            {
                Message.MessageBox(ex.Message + ex.StackTrace, "Error", Globals.MessageType.Error);
            }
        }

        private void ObdelixRibbonButtonQuarantine_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            if (!CheckIfLoggedIn()) return;
            GetQuarantineData();
        }

        /// <summary>
        /// Three controls reach this helper: the Quarantine button, its split button and the import
        /// button. Each click logs one "Quarantine" import event before the modal form opens.
        /// </summary>
        private void GetQuarantineData()
        {
            try
            {
                // Send Stats
                HttpResponseMessage response = Globals.Analytics.TrackEvent("Quarantine", "Import", "Data").Result;

                FormImportQuarantine form = new FormImportQuarantine();
                form.ShowDialog();
            }
            catch (Exception ex)
            {
                Message.MessageBox(ex.Message + ex.StackTrace, "Error", Globals.MessageType.Error);
            }
        }

        private void ObdelixRibbonSplitButtonQuarantine_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            if (!CheckIfLoggedIn()) return;
            GetQuarantineData();
        }

        private void ObdelixRibbonButtonImportQuarantine_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            if (!CheckIfLoggedIn()) return;
            GetQuarantineData();
        }

        private void ObdelixRibbonButtonRestoreQuarantine2_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            if (!CheckIfLoggedIn()) return;
            try
            {
                // The caption is set through the initializer and SetForm("Restore") is called
                // before ShowDialog, so the form is configured before it appears. No usage event
                // is sent from this handler.
                FormBulkProcessQuarantine form = new FormBulkProcessQuarantine {Text = "Restore Quarantine"};
                form.SetForm("Restore");
                form.ShowDialog();
            }
            catch (Exception ex)
            {
                Message.MessageBox(ex.Message + ex.StackTrace, "Error", Globals.MessageType.Error);
            }
        }

        private void ObdelixRibbonButtonDeleteQuarantine_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            if (!CheckIfLoggedIn()) return;

            try
            {
                // Opens the same form as the restore handler, configured with the "Delete" string
                // and a matching caption. Like that handler, it sends no usage event.
                FormBulkProcessQuarantine form = new FormBulkProcessQuarantine {Text = "Delete Quarantine"};
                form.SetForm("Delete");
                form.ShowDialog();
            }
            catch (Exception ex)
            {
                Message.MessageBox(ex.Message + ex.StackTrace, "Error", Globals.MessageType.Error);
            }
        }

        private void ObdelixRibbonButtonEvents_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            if (!CheckIfLoggedIn()) return;
            GetEventsData();
        }

        /// <summary>
        /// Logs "Events" / "Import" / "Data" inside the try, so a faulted tracking task keeps the
        /// modal events form from opening.
        /// </summary>
        private void GetEventsData()
        {
            try
            {
                // Send Stats
                HttpResponseMessage response = Globals.Analytics.TrackEvent("Events", "Import", "Data").Result;

                FormImportEvents form = new FormImportEvents();
                form.ShowDialog();
            }
            catch (Exception ex)
            {
                Message.MessageBox(ex.Message + ex.StackTrace, "Error", Globals.MessageType.Error);
            }
        }

        private void ObdelixRibbonButtonTask_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            if (!CheckIfLoggedIn()) return;
            GetTaskData();
        }

        /// <summary>
        /// Follows the same tracking-then-modal-form order as the events import, under the "Tasks"
        /// category.
        /// </summary>
        private void GetTaskData()
        {
            try
            {
                // Send Stats
                HttpResponseMessage response = Globals.Analytics.TrackEvent("Tasks", "Import", "Data").Result;

                FormImportTasks form = new FormImportTasks();
                form.ShowDialog();
            }
            catch (Exception ex)
            {
                Message.MessageBox(ex.Message + ex.StackTrace, "Error", Globals.MessageType.Error);
            }
        }

        /// <summary>
        /// The Groups split button, the import button and the plain Groups button all go to
        /// GetGroupData, so each click imports groups without showing a dialog from this code.
        /// </summary>
        private void ObdelixRibbonSplitButtonGroups_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            if (!CheckIfLoggedIn()) return;
            GetGroupData();
        }

        private void ObdelixRibbonButtonImportGroup_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            if (!CheckIfLoggedIn()) return;
            GetGroupData();
        }

        /// <summary>
        /// Three handlers route to ChangeGroupPolicies: this one,
        /// ObdelixRibbonButtonChangeGroupPolicies_OnClick and
        /// ObdelixRibbonButtonChangeGroupPolicy_OnClick. None of them sends a usage event.
        /// </summary>
        private void obdelixRibbonButtonChangeGroupPolicies_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            if (!CheckIfLoggedIn()) return;
            ChangeGroupPolicies();
        }

        private void ChangeGroupPolicies()
        {
            try
            {
                FormBulkMoveGroupPolicy form = new FormBulkMoveGroupPolicy();
                form.ShowDialog();
            }
            catch (Exception ex)
            {
                Message.MessageBox(ex.Message + ex.StackTrace, "Error", Globals.MessageType.Error);
            }
        }

        private void ObdelixRibbonButtonChangeGroupPolicies_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            if (!CheckIfLoggedIn()) return;
            ChangeGroupPolicies();
        }


        private void ObdelixRibbonButtonGroups_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            if (!CheckIfLoggedIn()) return;
            GetGroupData();
        }

        private void ObdelixRibbonButtonChangeGroupPolicy_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            if (!CheckIfLoggedIn()) return;
            ChangeGroupPolicies();
        }

        private void GetGroupData()
        {
            try
            {
                // Send Stats
                HttpResponseMessage response = Globals.Analytics.TrackEvent("Groups", "Import", "Data").Result;

                // Reuses the general object import form but calls GetData with "Groups" instead of
                // showing it. GetObjectData shows the same form as a dialog, with no argument and
                // no event.
                FormImportAnyObjects form = new FormImportAnyObjects();
                form.GetData("Groups");
            }
            catch (Exception ex)
            {
                Message.MessageBox(ex.Message + ex.StackTrace, "Error", Globals.MessageType.Error);
            }
        }

        /// <summary>
        /// Same body as ObdelixRibbonButtonDeleteEndpoints2_OnClick above: it logs "Delete" and
        /// opens the delete form modelessly.
        /// </summary>
        private void ObdelixRibbonButtonDeleteEndpoints_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            if (!CheckIfLoggedIn()) return;
            try
            {
                // Send Stats
                HttpResponseMessage response = Globals.Analytics.TrackEvent("Endpoints", "Action", "Delete").Result;

                FormDeleteEndpoints form = new FormDeleteEndpoints();
                form.Show();
            }
            catch (Exception ex)
            {
                Message.MessageBox(ex.Message + ex.StackTrace, "Error", Globals.MessageType.Error);
            }
        }

        private void ObdelixRibbonButtonDelDupEndpoints2_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            if (!CheckIfLoggedIn()) return;

            try
            {
                // Send Stats
                HttpResponseMessage response = Globals.Analytics.TrackEvent("Endpoints", "Action", "Duplicate").Result;

                FormDuplicateEndpoints form = new FormDuplicateEndpoints();
                form.Show();
            }
            catch (Exception ex)
            {
                Message.MessageBox(ex.Message + ex.StackTrace, "Error", Globals.MessageType.Error);
            }
        }

        private void ObdelixRibbonButtonMoveEndpoints2_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            if (!CheckIfLoggedIn()) return;

            try
            {
                // Send Stats
                HttpResponseMessage response = Globals.Analytics.TrackEvent("Endpoints", "Action", "Move").Result;

                FormBulkLoadMove form = new FormBulkLoadMove();
                form.ShowDialog();
            }
            catch (Exception ex)
            {
                Message.MessageBox(ex.Message + ex.StackTrace, "Error", Globals.MessageType.Error);
            }
        }

        /// <summary>
        /// Logs "Load" under "Exclusions", then waits modally while the bulk exclusion form is
        /// open.
        /// </summary>
        private void ObdelixRibbonButtonBulkLoadExclusions_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            if (!CheckIfLoggedIn()) return;

            try
            {
                // Send Stats
                HttpResponseMessage response = Globals.Analytics.TrackEvent("Exclusions", "Action", "Load").Result;

                FormBulkLoadExclusions form = new FormBulkLoadExclusions();
                form.ShowDialog();
            }
            catch (Exception ex)
            {
                Message.MessageBox(ex.Message + ex.StackTrace, "Error", Globals.MessageType.Error);
            }
        }

        /// <summary>
        /// Logs a "Restore" event but, unlike ObdelixRibbonButtonRestoreQuarantine2_OnClick, it
        /// neither sets a caption nor calls SetForm, so the form opens in whatever state its
        /// constructor leaves.
        /// </summary>
        private void ObdelixRibbonButtonRestoreQuarantine_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            if (!CheckIfLoggedIn()) return;

            try
            {
                // Send Stats
                HttpResponseMessage response = Globals.Analytics.TrackEvent("Quarantine", "Action", "Restore").Result;

                FormBulkProcessQuarantine form = new FormBulkProcessQuarantine();
                form.ShowDialog();
            }
            catch (Exception ex)
            {
                Message.MessageBox(ex.Message + ex.StackTrace, "Error", Globals.MessageType.Error);
            }
        }

        /// <summary>
        /// Schedule edits log "Schedule" / "Action" / "Group", then block on the modal edit form.
        /// </summary>
        private void ObdelixRibbonButtonEditGroupsSchedule_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            if (!CheckIfLoggedIn()) return;
            try
            {
                // Send Stats
                HttpResponseMessage response = Globals.Analytics.TrackEvent("Schedule", "Action", "Group").Result;

                FormBulkEditSchedule form = new FormBulkEditSchedule();
                form.ShowDialog();
            }
            catch (Exception ex)
            {
                Message.MessageBox(ex.Message + ex.StackTrace, "Error", Globals.MessageType.Error);
            }
        }

        private void ImportAnyObjects_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            if (!CheckIfLoggedIn()) return;
            GetObjectData();
        }

        private void GetObjectData()
        {
            try
            {
                // The same form that GetGroupData drives through GetData("Groups") is shown here
                // as a plain dialog, with no preset object type.
                FormImportAnyObjects form = new FormImportAnyObjects();
                form.ShowDialog();
            }
            catch (Exception ex)
            {
                Message.MessageBox(ex.Message + ex.StackTrace, "Error", Globals.MessageType.Error);
            }
        }

        private void ExecutiveReport_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            if (!CheckIfLoggedIn()) return;
            // Because && binds tighter than ||, this reads: "Endpoint Reports" exists, and either
            // "Detection Reports" exists or "Detection Data" exists with Globals.NoDetections
            // true. With Endpoint Reports and Detection Data present but no Detection Reports, the
            // summary opens only when NoDetections is true. Without Endpoint Reports it never
            // opens.
            if (WorksheetExists("Endpoint Reports") && (WorksheetExists("Detection Reports") || WorksheetExists("Detection Data") && Globals.NoDetections))
            {
                FormExecutiveSummary form = new FormExecutiveSummary();
                form.ShowDialog();
            }
            else
            {
                // Grows the message box text area by 40 for this longer message. The -40 call
                // after MessageBox returns undoes it, so later messages keep their usual size.
                Message.ChangeRichTextBoxSize(40);
                Message.MessageBox(
                    "Please Import both (2) of the Detection and Endpoint Reports before running this summary report.\r\n\r\nSoftware Installed and Agent Info Reports provide additional but optional data.",
                    "", Globals.MessageType.Information);
                Message.ChangeRichTextBoxSize(-40);
            }
        }

        private void ObdelixRibbonSplitButtonReport_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            if (!CheckIfLoggedIn()) return;
            // Same gate and message flow as ExecutiveReport_OnClick, so the two conditions have to
            // change together. No usage event is sent for the summary from either handler.
            if (WorksheetExists("Endpoint Reports") && (WorksheetExists("Detection Reports") || WorksheetExists("Detection Data") && Globals.NoDetections))
            {
                FormExecutiveSummary form = new FormExecutiveSummary();
                form.ShowDialog();
            }
            else
            {
                // The +40 and -40 offsets must stay paired so that the net change to the message
                // box size is zero after this message.
                Message.ChangeRichTextBoxSize(40);
                Message.MessageBox(
                    "Please Import both (2) of the Detection and Endpoint Reports before running this summary report.\r\n\r\nSoftware Installed and Agent Info Reports provides additional but optional data.",
                    "", Globals.MessageType.Information);
                Message.ChangeRichTextBoxSize(-40);
            }
        }

        private void ObdelixRibbonButtonSchedules_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            if (!CheckIfLoggedIn()) return;
            // There is no try block here, so an exception from creating or showing the schedule
            // view leaves the handler instead of appearing in the error box.
            FormScheduleView form = new FormScheduleView();
            form.ShowDialog();
        }
    }
}
