using System.ComponentModel;
using System.Diagnostics;

using System.Drawing;
using ObroVik.MSO;
using System.Windows.Forms;

namespace ElriLin
{
	partial class AddinModule : ObroVik.MSO.OBDELIXAddinModule
	{
		// Required by Add-in Express
		//
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddinModule));
			this.obdelixRibbonTab1 = new ObroVik.MSO.OBDELIXRibbonTab(this.components);
			this.obdelixRibbonGroup1 = new ObroVik.MSO.OBDELIXRibbonGroup(this.components);
			this.obdelixRibbonSplitButtonEndpoints = new ObroVik.MSO.OBDELIXRibbonSplitButton(this.components);
			this.obdelixRibbonMenu3 = new ObroVik.MSO.OBDELIXRibbonMenu(this.components);
			this.obdelixRibbonMenuSeparator5 = new ObroVik.MSO.OBDELIXRibbonMenuSeparator(this.components);
			this.obdelixRibbonButtonEndpoints = new ObroVik.MSO.OBDELIXRibbonButton(this.components);
			this.imageListDraberia = new System.Windows.Forms.ImageList(this.components);
			this.obdelixRibbonButtonAgentInfo = new ObroVik.MSO.OBDELIXRibbonButton(this.components);
			this.obdelixRibbonButtonAssetInfo = new ObroVik.MSO.OBDELIXRibbonButton(this.components);
			this.obdelixRibbonButtonApplications = new ObroVik.MSO.OBDELIXRibbonButton(this.components);
			this.obdelixRibbonButtonUpdates = new ObroVik.MSO.OBDELIXRibbonButton(this.components);
			this.obdelixRibbonButtonScanResults = new ObroVik.MSO.OBDELIXRibbonButton(this.components);
			this.obdelixRibbonMenuSeparator1 = new ObroVik.MSO.OBDELIXRibbonMenuSeparator(this.components);
			this.obdelixRibbonButtonStatusActions = new ObroVik.MSO.OBDELIXRibbonButton(this.components);
			this.obdelixRibbonButtonDeleteEndpoints2 = new ObroVik.MSO.OBDELIXRibbonButton(this.components);
			this.obdelixRibbonButtonDelDupEndpoints = new ObroVik.MSO.OBDELIXRibbonButton(this.components);
			this.obdelixRibbonButtonMoveEndpoints = new ObroVik.MSO.OBDELIXRibbonButton(this.components);
			this.obdelixRibbonButtonDeleteByNames = new ObroVik.MSO.OBDELIXRibbonButton(this.components);
			this.obdelixRibbonSeparator1 = new ObroVik.MSO.OBDELIXRibbonSeparator(this.components);
			this.obdelixRibbonButtonThreats = new ObroVik.MSO.OBDELIXRibbonButton(this.components);
			this.obdelixRibbonSeparator2 = new ObroVik.MSO.OBDELIXRibbonSeparator(this.components);
			this.obdelixRibbonSplitButtonQuarantine = new ObroVik.MSO.OBDELIXRibbonSplitButton(this.components);
			this.obdelixRibbonMenu2 = new ObroVik.MSO.OBDELIXRibbonMenu(this.components);
			this.obdelixRibbonButtonImportQuarantine = new ObroVik.MSO.OBDELIXRibbonButton(this.components);
			this.obdelixRibbonButtonRestoreQuarantine2 = new ObroVik.MSO.OBDELIXRibbonButton(this.components);
			this.obdelixRibbonButtonDeleteQuarantine = new ObroVik.MSO.OBDELIXRibbonButton(this.components);
			this.obdelixRibbonSeparator3 = new ObroVik.MSO.OBDELIXRibbonSeparator(this.components);
			this.obdelixRibbonSplitButtonSuspiciousActivity = new ObroVik.MSO.OBDELIXRibbonSplitButton(this.components);
			this.obdelixRibbonMenu5 = new ObroVik.MSO.OBDELIXRibbonMenu(this.components);
			this.obdelixRibbonButtonImportSuspiciousActivity = new ObroVik.MSO.OBDELIXRibbonButton(this.components);
			this.obdelixRibbonButtonCloseIncidents = new ObroVik.MSO.OBDELIXRibbonButton(this.components);
			this.obdelixRibbonSeparator4 = new ObroVik.MSO.OBDELIXRibbonSeparator(this.components);
			this.obdelixRibbonButtonEvents = new ObroVik.MSO.OBDELIXRibbonButton(this.components);
			this.obdelixRibbonSeparator5 = new ObroVik.MSO.OBDELIXRibbonSeparator(this.components);
			this.obdelixRibbonSplitButtonGroups = new ObroVik.MSO.OBDELIXRibbonSplitButton(this.components);
			this.obdelixRibbonMenu6 = new ObroVik.MSO.OBDELIXRibbonMenu(this.components);
			this.ObdelixRibbonButtonImportGroup = new ObroVik.MSO.OBDELIXRibbonButton(this.components);
			this.obdelixRibbonButtonChangeGroupPolicy = new ObroVik.MSO.OBDELIXRibbonButton(this.components);
			this.obdelixRibbonSeparator6 = new ObroVik.MSO.OBDELIXRibbonSeparator(this.components);
			this.obdelixRibbonButtonTask = new ObroVik.MSO.OBDELIXRibbonButton(this.components);
			this.obdelixRibbonSeparator7 = new ObroVik.MSO.OBDELIXRibbonSeparator(this.components);
			this.obdelixRibbonButtonObjects = new ObroVik.MSO.OBDELIXRibbonButton(this.components);
			this.obdelixRibbonGroup3 = new ObroVik.MSO.OBDELIXRibbonGroup(this.components);
			this.obdelixRibbonButtonResetWorksheets = new ObroVik.MSO.OBDELIXRibbonButton(this.components);
			this.obdelixRibbonGroup2 = new ObroVik.MSO.OBDELIXRibbonGroup(this.components);
			this.obdelixRibbonSplitButton1 = new ObroVik.MSO.OBDELIXRibbonSplitButton(this.components);
			this.obdelixRibbonMenu1 = new ObroVik.MSO.OBDELIXRibbonMenu(this.components);
			this.obdelixRibbonMenuSeparator2 = new ObroVik.MSO.OBDELIXRibbonMenuSeparator(this.components);
			this.obdelixRibbonButtonDeleteEndpoints = new ObroVik.MSO.OBDELIXRibbonButton(this.components);
			this.obdelixRibbonButtonDelDupEndpoints2 = new ObroVik.MSO.OBDELIXRibbonButton(this.components);
			this.obdelixRibbonButtonMoveEndpoints2 = new ObroVik.MSO.OBDELIXRibbonButton(this.components);
			this.obdelixRibbonMenuSeparator3 = new ObroVik.MSO.OBDELIXRibbonMenuSeparator(this.components);
			this.obdelixRibbonButtonBulkLoadExclusions = new ObroVik.MSO.OBDELIXRibbonButton(this.components);
			this.obdelixRibbonMenuSeparator4 = new ObroVik.MSO.OBDELIXRibbonMenuSeparator(this.components);
			this.obdelixRibbonButtonRestoreQuarantine = new ObroVik.MSO.OBDELIXRibbonButton(this.components);
			this.obdelixRibbonMenuSeparator6 = new ObroVik.MSO.OBDELIXRibbonMenuSeparator(this.components);
			this.ObdelixRibbonButtonChangeGroupPolicies = new ObroVik.MSO.OBDELIXRibbonButton(this.components);
			this.obdelixRibbonMenuSeparator7 = new ObroVik.MSO.OBDELIXRibbonMenuSeparator(this.components);
			this.ObdelixRibbonButtonEditGroupsSchedule = new ObroVik.MSO.OBDELIXRibbonButton(this.components);
			this.obdelixRibbonSeparator8 = new ObroVik.MSO.OBDELIXRibbonSeparator(this.components);
			this.obdelixRibbonSplitButtonReport = new ObroVik.MSO.OBDELIXRibbonSplitButton(this.components);
			this.obdelixRibbonMenu4 = new ObroVik.MSO.OBDELIXRibbonMenu(this.components);
			this.obdelixRibbonButtonReport = new ObroVik.MSO.OBDELIXRibbonButton(this.components);
			this.obdelixRibbonButtonSchedules = new ObroVik.MSO.OBDELIXRibbonButton(this.components);
			this.obdelixRibbonSeparator9 = new ObroVik.MSO.OBDELIXRibbonSeparator(this.components);
			this.obdelixRibbonButtonAPI = new ObroVik.MSO.OBDELIXRibbonButton(this.components);
			this.obdelixRibbonSeparator10 = new ObroVik.MSO.OBDELIXRibbonSeparator(this.components);
			this.obdelixRibbonButtonConfig = new ObroVik.MSO.OBDELIXRibbonButton(this.components);
			this.obdelixRibbonSeparator11 = new ObroVik.MSO.OBDELIXRibbonSeparator(this.components);
			this.obdelixRibbonButtonAbout = new ObroVik.MSO.OBDELIXRibbonButton(this.components);
			this.obdelixRibbonGroup4 = new ObroVik.MSO.OBDELIXRibbonGroup(this.components);
			this.obdelixRibbonButtonLogin = new ObroVik.MSO.OBDELIXRibbonButton(this.components);
			this.obdelixRibbonSeparator12 = new ObroVik.MSO.OBDELIXRibbonSeparator(this.components);
			this.obdelixRibbonLabel1 = new ObroVik.MSO.OBDELIXRibbonLabel(this.components);
			this.obdelixRibbonLabel2 = new ObroVik.MSO.OBDELIXRibbonLabel(this.components);
			this.obdelixRibbonLabel3 = new ObroVik.MSO.OBDELIXRibbonLabel(this.components);
			// 
			// obdelixRibbonTab1
			// 
			this.obdelixRibbonTab1.Caption = "Draberia Cloud";
			this.obdelixRibbonTab1.Controls.Add(this.obdelixRibbonGroup1);
			this.obdelixRibbonTab1.Controls.Add(this.obdelixRibbonGroup3);
			this.obdelixRibbonTab1.Controls.Add(this.obdelixRibbonGroup2);
			this.obdelixRibbonTab1.Controls.Add(this.obdelixRibbonGroup4);
			this.obdelixRibbonTab1.Id = "obdelixRibbonTab_90435f7b6aaa43379be115f0436bc9e5";
			this.obdelixRibbonTab1.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			// 
			// obdelixRibbonGroup1
			// 
			this.obdelixRibbonGroup1.Caption = "Data Imports";
			this.obdelixRibbonGroup1.Controls.Add(this.obdelixRibbonSplitButtonEndpoints);
			this.obdelixRibbonGroup1.Controls.Add(this.obdelixRibbonSeparator1);
			this.obdelixRibbonGroup1.Controls.Add(this.obdelixRibbonButtonThreats);
			this.obdelixRibbonGroup1.Controls.Add(this.obdelixRibbonSeparator2);
			this.obdelixRibbonGroup1.Controls.Add(this.obdelixRibbonSplitButtonQuarantine);
			this.obdelixRibbonGroup1.Controls.Add(this.obdelixRibbonSeparator3);
			this.obdelixRibbonGroup1.Controls.Add(this.obdelixRibbonSplitButtonSuspiciousActivity);
			this.obdelixRibbonGroup1.Controls.Add(this.obdelixRibbonSeparator4);
			this.obdelixRibbonGroup1.Controls.Add(this.obdelixRibbonButtonEvents);
			this.obdelixRibbonGroup1.Controls.Add(this.obdelixRibbonSeparator5);
			this.obdelixRibbonGroup1.Controls.Add(this.obdelixRibbonSplitButtonGroups);
			this.obdelixRibbonGroup1.Controls.Add(this.obdelixRibbonSeparator6);
			this.obdelixRibbonGroup1.Controls.Add(this.obdelixRibbonButtonTask);
			this.obdelixRibbonGroup1.Controls.Add(this.obdelixRibbonSeparator7);
			this.obdelixRibbonGroup1.Controls.Add(this.obdelixRibbonButtonObjects);
			this.obdelixRibbonGroup1.Id = "obdelixRibbonGroup_d9db01607ca249cfaa68b209412135ec";
			this.obdelixRibbonGroup1.Image = 5;
			this.obdelixRibbonGroup1.ImageList = this.imageListDraberia;
			this.obdelixRibbonGroup1.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.obdelixRibbonGroup1.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			// 
			// obdelixRibbonSplitButtonEndpoints
			// 
			this.obdelixRibbonSplitButtonEndpoints.Caption = "Endpoint Computers";
			this.obdelixRibbonSplitButtonEndpoints.Controls.Add(this.obdelixRibbonMenu3);
			this.obdelixRibbonSplitButtonEndpoints.Description = "Endpoint Computers";
			this.obdelixRibbonSplitButtonEndpoints.Id = "obdelixRibbonSplitButton_35fd498bef554defb10ed8b0c0bf74e9";
			this.obdelixRibbonSplitButtonEndpoints.Image = 1;
			this.obdelixRibbonSplitButtonEndpoints.ImageList = this.imageListDraberia;
			this.obdelixRibbonSplitButtonEndpoints.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.obdelixRibbonSplitButtonEndpoints.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			this.obdelixRibbonSplitButtonEndpoints.ScreenTip = "Endpoint Computers";
			this.obdelixRibbonSplitButtonEndpoints.Size = ObroVik.MSO.OBDELIXRibbonXControlSize.RibbonXControlSizeLarge;
			this.obdelixRibbonSplitButtonEndpoints.OnClick += new ObroVik.MSO.OBDELIXRibbonOnAction_EventHandler(this.ObdelixRibbonSplitButtonEndpoints_OnClick);
			// 
			// obdelixRibbonMenu3
			// 
			this.obdelixRibbonMenu3.Caption = "obdelixRibbonMenu3";
			this.obdelixRibbonMenu3.Controls.Add(this.obdelixRibbonMenuSeparator5);
			this.obdelixRibbonMenu3.Controls.Add(this.obdelixRibbonButtonEndpoints);
			this.obdelixRibbonMenu3.Controls.Add(this.obdelixRibbonButtonAgentInfo);
			this.obdelixRibbonMenu3.Controls.Add(this.obdelixRibbonButtonAssetInfo);
			this.obdelixRibbonMenu3.Controls.Add(this.obdelixRibbonButtonApplications);
			this.obdelixRibbonMenu3.Controls.Add(this.obdelixRibbonButtonUpdates);
			this.obdelixRibbonMenu3.Controls.Add(this.obdelixRibbonButtonScanResults);
			this.obdelixRibbonMenu3.Controls.Add(this.obdelixRibbonMenuSeparator1);
			this.obdelixRibbonMenu3.Controls.Add(this.obdelixRibbonButtonStatusActions);
			this.obdelixRibbonMenu3.Controls.Add(this.obdelixRibbonButtonDeleteEndpoints2);
			this.obdelixRibbonMenu3.Controls.Add(this.obdelixRibbonButtonDelDupEndpoints);
			this.obdelixRibbonMenu3.Controls.Add(this.obdelixRibbonButtonDeleteByNames);
			this.obdelixRibbonMenu3.Controls.Add(this.obdelixRibbonButtonMoveEndpoints);
			this.obdelixRibbonMenu3.Id = "obdelixRibbonMenu_925311ce83af4f209ce5b5764e76db3c";
			this.obdelixRibbonMenu3.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.obdelixRibbonMenu3.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			// 
			// obdelixRibbonMenuSeparator5
			// 
			this.obdelixRibbonMenuSeparator5.Caption = "Data";
			this.obdelixRibbonMenuSeparator5.Id = "obdelixRibbonMenuSeparator_fcd224245732430ba334abb697191682";
			this.obdelixRibbonMenuSeparator5.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			// 
			// obdelixRibbonButtonEndpoints
			// 
			this.obdelixRibbonButtonEndpoints.Caption = "Import Endpoint Data";
			this.obdelixRibbonButtonEndpoints.Description = "Import Endpoint Data";
			this.obdelixRibbonButtonEndpoints.Id = "obdelixRibbonButton_72dd64b089f047d396903bb35ea225ea";
			this.obdelixRibbonButtonEndpoints.Image = 1;
			this.obdelixRibbonButtonEndpoints.ImageList = this.imageListDraberia;
			this.obdelixRibbonButtonEndpoints.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.obdelixRibbonButtonEndpoints.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			this.obdelixRibbonButtonEndpoints.ScreenTip = "Import Endpoint Data";
			this.obdelixRibbonButtonEndpoints.OnClick += new ObroVik.MSO.OBDELIXRibbonOnAction_EventHandler(this.ObdelixRibbonButtonEndpoints_OnClick);
			// 
			// imageListDraberia
			// 
			this.imageListDraberia.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListDraberia.ImageStream")));
			this.imageListDraberia.TransparentColor = System.Drawing.Color.Transparent;
			this.imageListDraberia.Images.SetKeyName(0, "icons8-detection-64.png");
			this.imageListDraberia.Images.SetKeyName(1, "icons8-endpoint-64.png");
			this.imageListDraberia.Images.SetKeyName(2, "icons8-software-64.png");
			this.imageListDraberia.Images.SetKeyName(3, "icons8-quarantine-64.png");
			this.imageListDraberia.Images.SetKeyName(4, "icons8-event-64.png");
			this.imageListDraberia.Images.SetKeyName(5, "icons8-otherobj-64.png");
			this.imageListDraberia.Images.SetKeyName(6, "icons8-misc-64.png");
			this.imageListDraberia.Images.SetKeyName(7, "icons8-report-64.png");
			this.imageListDraberia.Images.SetKeyName(8, "icons8-api-64.png");
			this.imageListDraberia.Images.SetKeyName(9, "icons8-login-64.png");
			this.imageListDraberia.Images.SetKeyName(10, "icons8-about-64.png");
			this.imageListDraberia.Images.SetKeyName(11, "icons8-task-64.png");
			this.imageListDraberia.Images.SetKeyName(12, "icons8-delete-32.png");
			this.imageListDraberia.Images.SetKeyName(13, "icons8_agent_info.ico");
			this.imageListDraberia.Images.SetKeyName(14, "icons8-reset-64.png");
			this.imageListDraberia.Images.SetKeyName(15, "icons8-settings-64.png");
			this.imageListDraberia.Images.SetKeyName(16, "icons8-suspicious-64.png");
			this.imageListDraberia.Images.SetKeyName(17, "icons8-exception-64.png");
			this.imageListDraberia.Images.SetKeyName(18, "icons8-exclusion-64.png");
			this.imageListDraberia.Images.SetKeyName(19, "icons8-restore-64.png");
			this.imageListDraberia.Images.SetKeyName(20, "icons8-group-64.png");
			this.imageListDraberia.Images.SetKeyName(21, "icons8-scanresults-32.png");
			this.imageListDraberia.Images.SetKeyName(22, "icons8-move-32.png");
			this.imageListDraberia.Images.SetKeyName(23, "icons8-schedule-32.png");
			this.imageListDraberia.Images.SetKeyName(24, "icons8-sa_action-32.png");
			this.imageListDraberia.Images.SetKeyName(25, "icons8-duplicate-32.png");
			this.imageListDraberia.Images.SetKeyName(26, "icons8-asset-32.png");
			this.imageListDraberia.Images.SetKeyName(27, "icons8-updates-64.png");
			this.imageListDraberia.Images.SetKeyName(28, "icons8-delete-byname-32.png");
			// 
			// obdelixRibbonButtonAgentInfo
			// 
			this.obdelixRibbonButtonAgentInfo.Caption = "Agent Information";
			this.obdelixRibbonButtonAgentInfo.Description = "Agent Information";
			this.obdelixRibbonButtonAgentInfo.Id = "obdelixRibbonButton_69b9ae393ba9436db9074c694d4c4773";
			this.obdelixRibbonButtonAgentInfo.Image = 13;
			this.obdelixRibbonButtonAgentInfo.ImageList = this.imageListDraberia;
			this.obdelixRibbonButtonAgentInfo.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.obdelixRibbonButtonAgentInfo.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			this.obdelixRibbonButtonAgentInfo.ScreenTip = "Agent Information";
			this.obdelixRibbonButtonAgentInfo.Size = ObroVik.MSO.OBDELIXRibbonXControlSize.RibbonXControlSizeLarge;
			this.obdelixRibbonButtonAgentInfo.OnClick += new ObroVik.MSO.OBDELIXRibbonOnAction_EventHandler(this.ObdelixRibbonButtonAgentInfo_OnClick);
			// 
			// obdelixRibbonButtonAssetInfo
			// 
			this.obdelixRibbonButtonAssetInfo.Caption = "Asset Information";
			this.obdelixRibbonButtonAssetInfo.Description = "Asset Information";
			this.obdelixRibbonButtonAssetInfo.Id = "obdelixRibbonButton_d4d556c03bad426d96a99f0583dd0468";
			this.obdelixRibbonButtonAssetInfo.Image = 26;
			this.obdelixRibbonButtonAssetInfo.ImageList = this.imageListDraberia;
			this.obdelixRibbonButtonAssetInfo.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.obdelixRibbonButtonAssetInfo.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			this.obdelixRibbonButtonAssetInfo.ScreenTip = "Asset Information";
			this.obdelixRibbonButtonAssetInfo.OnClick += new ObroVik.MSO.OBDELIXRibbonOnAction_EventHandler(this.ObdelixRibbonButtonAssetInfo_OnClick);
			// 
			// obdelixRibbonButtonApplications
			// 
			this.obdelixRibbonButtonApplications.Caption = "Software Installed";
			this.obdelixRibbonButtonApplications.Description = "Software Installed";
			this.obdelixRibbonButtonApplications.Id = "obdelixRibbonButton_015385a236714e8eb81d072da70c49c6";
			this.obdelixRibbonButtonApplications.Image = 2;
			this.obdelixRibbonButtonApplications.ImageList = this.imageListDraberia;
			this.obdelixRibbonButtonApplications.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.obdelixRibbonButtonApplications.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			this.obdelixRibbonButtonApplications.ScreenTip = "Software Installed";
			this.obdelixRibbonButtonApplications.Size = ObroVik.MSO.OBDELIXRibbonXControlSize.RibbonXControlSizeLarge;
			this.obdelixRibbonButtonApplications.OnClick += new ObroVik.MSO.OBDELIXRibbonOnAction_EventHandler(this.ObdelixRibbonButtonApplications_OnClick);
			// 
			// obdelixRibbonButtonUpdates
			// 
			this.obdelixRibbonButtonUpdates.Caption = "Updates Installed";
			this.obdelixRibbonButtonUpdates.Description = "Updates Installed";
			this.obdelixRibbonButtonUpdates.Id = "obdelixRibbonButton_a224891c2d0f4ea8bdc9f3d2750e7806";
			this.obdelixRibbonButtonUpdates.Image = 27;
			this.obdelixRibbonButtonUpdates.ImageList = this.imageListDraberia;
			this.obdelixRibbonButtonUpdates.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.obdelixRibbonButtonUpdates.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			this.obdelixRibbonButtonUpdates.ScreenTip = "Updates Installed";
			this.obdelixRibbonButtonUpdates.Size = ObroVik.MSO.OBDELIXRibbonXControlSize.RibbonXControlSizeLarge;
			this.obdelixRibbonButtonUpdates.OnClick += new ObroVik.MSO.OBDELIXRibbonOnAction_EventHandler(this.ObdelixRibbonButtonUpdates_OnClick);
			// 
			// obdelixRibbonButtonScanResults
			// 
			this.obdelixRibbonButtonScanResults.Caption = "Scan Results";
			this.obdelixRibbonButtonScanResults.Description = "Scan Results";
			this.obdelixRibbonButtonScanResults.Id = "obdelixRibbonButton_db8d30ca31cf4cd4a534f0c8451db6f2";
			this.obdelixRibbonButtonScanResults.Image = 21;
			this.obdelixRibbonButtonScanResults.ImageList = this.imageListDraberia;
			this.obdelixRibbonButtonScanResults.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.obdelixRibbonButtonScanResults.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			this.obdelixRibbonButtonScanResults.ScreenTip = "Scan Results";
			this.obdelixRibbonButtonScanResults.OnClick += new ObroVik.MSO.OBDELIXRibbonOnAction_EventHandler(this.ObdelixRibbonButtonScanResults_OnClick);
			// 
			// obdelixRibbonMenuSeparator1
			// 
			this.obdelixRibbonMenuSeparator1.Caption = "Actions";
			this.obdelixRibbonMenuSeparator1.Id = "obdelixRibbonMenuSeparator_de7f105e07b146c58b6c66047eff6980";
			this.obdelixRibbonMenuSeparator1.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			// 
			// obdelixRibbonButtonStatusActions
			// 
			this.obdelixRibbonButtonStatusActions.Caption = "Take Status Actions";
			this.obdelixRibbonButtonStatusActions.Id = "obdelixRibbonButton_3a5e3c588f9648cfb1f6440acf2e23df";
			this.obdelixRibbonButtonStatusActions.Image = 15;
			this.obdelixRibbonButtonStatusActions.ImageList = this.imageListDraberia;
			this.obdelixRibbonButtonStatusActions.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.obdelixRibbonButtonStatusActions.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			this.obdelixRibbonButtonStatusActions.ScreenTip = "Take Status Actions";
			this.obdelixRibbonButtonStatusActions.OnClick += new ObroVik.MSO.OBDELIXRibbonOnAction_EventHandler(this.ObdelixRibbonButtonsStatusActions_OnClick);
			// 
			// obdelixRibbonButtonDeleteEndpoints2
			// 
			this.obdelixRibbonButtonDeleteEndpoints2.Caption = "Delete Inactive Endpoints";
			this.obdelixRibbonButtonDeleteEndpoints2.Description = "Delete Inactive Endpoints";
			this.obdelixRibbonButtonDeleteEndpoints2.Id = "obdelixRibbonButton_178bdd6032ac400e9f5524301bee77a7";
			this.obdelixRibbonButtonDeleteEndpoints2.Image = 12;
			this.obdelixRibbonButtonDeleteEndpoints2.ImageList = this.imageListDraberia;
			this.obdelixRibbonButtonDeleteEndpoints2.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.obdelixRibbonButtonDeleteEndpoints2.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			this.obdelixRibbonButtonDeleteEndpoints2.ScreenTip = "Delete Inactive Endpoints";
			this.obdelixRibbonButtonDeleteEndpoints2.OnClick += new ObroVik.MSO.OBDELIXRibbonOnAction_EventHandler(this.ObdelixRibbonButtonDeleteEndpoints2_OnClick);
			// 
			// obdelixRibbonButtonDelDupEndpoints
			// 
			this.obdelixRibbonButtonDelDupEndpoints.Caption = "Delete Duplicate Endpoints";
			this.obdelixRibbonButtonDelDupEndpoints.Description = "Delete Duplicate Endpoints";
			this.obdelixRibbonButtonDelDupEndpoints.Id = "obdelixRibbonButton_9bf038c2d6be41a696592447aa80a3f6";
			this.obdelixRibbonButtonDelDupEndpoints.Image = 25;
			this.obdelixRibbonButtonDelDupEndpoints.ImageList = this.imageListDraberia;
			this.obdelixRibbonButtonDelDupEndpoints.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.obdelixRibbonButtonDelDupEndpoints.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			this.obdelixRibbonButtonDelDupEndpoints.ScreenTip = "Delete Duplicate Endpoints";
			this.obdelixRibbonButtonDelDupEndpoints.OnClick += new ObroVik.MSO.OBDELIXRibbonOnAction_EventHandler(this.ObdelixRibbonButtonDelDupEndpoints_OnClick);
			// 
			// obdelixRibbonButtonMoveEndpoints
			// 
			this.obdelixRibbonButtonMoveEndpoints.Caption = "Move Endpoints";
			this.obdelixRibbonButtonMoveEndpoints.Description = "Move Endpoints";
			this.obdelixRibbonButtonMoveEndpoints.Id = "obdelixRibbonButton_447705c9ad154025882fe10ad7667443";
			this.obdelixRibbonButtonMoveEndpoints.Image = 22;
			this.obdelixRibbonButtonMoveEndpoints.ImageList = this.imageListDraberia;
			this.obdelixRibbonButtonMoveEndpoints.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.obdelixRibbonButtonMoveEndpoints.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			this.obdelixRibbonButtonMoveEndpoints.ScreenTip = "Move Endpoints";
			this.obdelixRibbonButtonMoveEndpoints.OnClick += new ObroVik.MSO.OBDELIXRibbonOnAction_EventHandler(this.ObdelixRibbonButtonMoveEndpoints_OnClick);
			// 
			// obdelixRibbonButtonDeleteByNames
			// 
			this.obdelixRibbonButtonDeleteByNames.Caption = "Delete Endpoints by Names";
			this.obdelixRibbonButtonDeleteByNames.Description = "Delete Endpoints by Names";
			this.obdelixRibbonButtonDeleteByNames.Id = "obdelixRibbonButton_e0ef67fdcbb94ea6bdbe1140c523c52e";
			this.obdelixRibbonButtonDeleteByNames.Image = 28;
			this.obdelixRibbonButtonDeleteByNames.ImageList = this.imageListDraberia;
			this.obdelixRibbonButtonDeleteByNames.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.obdelixRibbonButtonDeleteByNames.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			this.obdelixRibbonButtonDeleteByNames.ScreenTip = "Delete Endpoints by Names";
			this.obdelixRibbonButtonDeleteByNames.OnClick += new ObroVik.MSO.OBDELIXRibbonOnAction_EventHandler(this.ObdelixRibbonButtonDeleteByNames_OnClick);
			// 
			// obdelixRibbonSeparator1
			// 
			this.obdelixRibbonSeparator1.Id = "obdelixRibbonSeparator_97b6badb7f5d49f7b66f5b9583904516";
			this.obdelixRibbonSeparator1.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			// 
			// obdelixRibbonButtonThreats
			// 
			this.obdelixRibbonButtonThreats.Caption = "Detections and Threats";
			this.obdelixRibbonButtonThreats.Description = "Detections";
			this.obdelixRibbonButtonThreats.Id = "obdelixRibbonButton_e26131608b9b4a80ae20e81828105672";
			this.obdelixRibbonButtonThreats.Image = 0;
			this.obdelixRibbonButtonThreats.ImageList = this.imageListDraberia;
			this.obdelixRibbonButtonThreats.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.obdelixRibbonButtonThreats.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			this.obdelixRibbonButtonThreats.ScreenTip = "Detections";
			this.obdelixRibbonButtonThreats.Size = ObroVik.MSO.OBDELIXRibbonXControlSize.RibbonXControlSizeLarge;
			this.obdelixRibbonButtonThreats.OnClick += new ObroVik.MSO.OBDELIXRibbonOnAction_EventHandler(this.ObdelixRibbonButtonThreats_OnClick);
			// 
			// obdelixRibbonSeparator2
			// 
			this.obdelixRibbonSeparator2.Id = "obdelixRibbonSeparator_c9c10bfeca2d4a4b9c50e8ee2c341801";
			this.obdelixRibbonSeparator2.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			// 
			// obdelixRibbonSplitButtonQuarantine
			// 
			this.obdelixRibbonSplitButtonQuarantine.Caption = "Quarantine";
			this.obdelixRibbonSplitButtonQuarantine.Controls.Add(this.obdelixRibbonMenu2);
			this.obdelixRibbonSplitButtonQuarantine.Description = "Quarantine";
			this.obdelixRibbonSplitButtonQuarantine.Id = "obdelixRibbonSplitButton_881740b42b9948d0bec9b48bcf263692";
			this.obdelixRibbonSplitButtonQuarantine.Image = 3;
			this.obdelixRibbonSplitButtonQuarantine.ImageList = this.imageListDraberia;
			this.obdelixRibbonSplitButtonQuarantine.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.obdelixRibbonSplitButtonQuarantine.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			this.obdelixRibbonSplitButtonQuarantine.ScreenTip = "Quarantine";
			this.obdelixRibbonSplitButtonQuarantine.Size = ObroVik.MSO.OBDELIXRibbonXControlSize.RibbonXControlSizeLarge;
			this.obdelixRibbonSplitButtonQuarantine.OnClick += new ObroVik.MSO.OBDELIXRibbonOnAction_EventHandler(this.ObdelixRibbonSplitButtonQuarantine_OnClick);
			// 
			// obdelixRibbonMenu2
			// 
			this.obdelixRibbonMenu2.Caption = "obdelixRibbonMenu2";
			this.obdelixRibbonMenu2.Controls.Add(this.obdelixRibbonButtonImportQuarantine);
			this.obdelixRibbonMenu2.Controls.Add(this.obdelixRibbonButtonRestoreQuarantine2);
			this.obdelixRibbonMenu2.Controls.Add(this.obdelixRibbonButtonDeleteQuarantine);
			this.obdelixRibbonMenu2.Id = "obdelixRibbonMenu_686e70d02b3648fd85503a899d673822";
			this.obdelixRibbonMenu2.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.obdelixRibbonMenu2.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			// 
			// obdelixRibbonButtonImportQuarantine
			// 
			this.obdelixRibbonButtonImportQuarantine.Caption = "Import Quarantine Data";
			this.obdelixRibbonButtonImportQuarantine.Description = "Import Quarantine Data";
			this.obdelixRibbonButtonImportQuarantine.Id = "obdelixRibbonButton_dfc204f6358d466883eede5fda811349";
			this.obdelixRibbonButtonImportQuarantine.Image = 3;
			this.obdelixRibbonButtonImportQuarantine.ImageList = this.imageListDraberia;
			this.obdelixRibbonButtonImportQuarantine.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.obdelixRibbonButtonImportQuarantine.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			this.obdelixRibbonButtonImportQuarantine.ScreenTip = "Import Quarantine Data";
			this.obdelixRibbonButtonImportQuarantine.OnClick += new ObroVik.MSO.OBDELIXRibbonOnAction_EventHandler(this.ObdelixRibbonButtonImportQuarantine_OnClick);
			// 
			// obdelixRibbonButtonRestoreQuarantine2
			// 
			this.obdelixRibbonButtonRestoreQuarantine2.Caption = "Restore Quarantine";
			this.obdelixRibbonButtonRestoreQuarantine2.Description = "Restore Quarantine";
			this.obdelixRibbonButtonRestoreQuarantine2.Id = "obdelixRibbonButton_467eb8af4db146a3ab99b69458d8453e";
			this.obdelixRibbonButtonRestoreQuarantine2.Image = 19;
			this.obdelixRibbonButtonRestoreQuarantine2.ImageList = this.imageListDraberia;
			this.obdelixRibbonButtonRestoreQuarantine2.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.obdelixRibbonButtonRestoreQuarantine2.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			this.obdelixRibbonButtonRestoreQuarantine2.ScreenTip = "Restore Quarantine";
			this.obdelixRibbonButtonRestoreQuarantine2.OnClick += new ObroVik.MSO.OBDELIXRibbonOnAction_EventHandler(this.ObdelixRibbonButtonRestoreQuarantine2_OnClick);
			// 
			// obdelixRibbonButtonDeleteQuarantine
			// 
			this.obdelixRibbonButtonDeleteQuarantine.Caption = "Delete Quarantine";
			this.obdelixRibbonButtonDeleteQuarantine.Description = "Delete Quarantine";
			this.obdelixRibbonButtonDeleteQuarantine.Id = "obdelixRibbonButton_9a288d218e444dc89bc77ddc41238fa3";
			this.obdelixRibbonButtonDeleteQuarantine.Image = 12;
			this.obdelixRibbonButtonDeleteQuarantine.ImageList = this.imageListDraberia;
			this.obdelixRibbonButtonDeleteQuarantine.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.obdelixRibbonButtonDeleteQuarantine.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			this.obdelixRibbonButtonDeleteQuarantine.ScreenTip = "Delete Quarantine";
			this.obdelixRibbonButtonDeleteQuarantine.OnClick += new ObroVik.MSO.OBDELIXRibbonOnAction_EventHandler(this.ObdelixRibbonButtonDeleteQuarantine_OnClick);
			// 
			// obdelixRibbonSeparator3
			// 
			this.obdelixRibbonSeparator3.Id = "obdelixRibbonSeparator_c89b19b4b16e43ba9ecbc5c108f1548c";
			this.obdelixRibbonSeparator3.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			// 
			// obdelixRibbonSplitButtonSuspiciousActivity
			// 
			this.obdelixRibbonSplitButtonSuspiciousActivity.Caption = "Suspicious Activity";
			this.obdelixRibbonSplitButtonSuspiciousActivity.Controls.Add(this.obdelixRibbonMenu5);
			this.obdelixRibbonSplitButtonSuspiciousActivity.Description = "Suspicious Activity";
			this.obdelixRibbonSplitButtonSuspiciousActivity.Id = "obdelixRibbonSplitButton_c274699c53744f729d432bdbc2cd9cf1";
			this.obdelixRibbonSplitButtonSuspiciousActivity.Image = 16;
			this.obdelixRibbonSplitButtonSuspiciousActivity.ImageList = this.imageListDraberia;
			this.obdelixRibbonSplitButtonSuspiciousActivity.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.obdelixRibbonSplitButtonSuspiciousActivity.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			this.obdelixRibbonSplitButtonSuspiciousActivity.ScreenTip = "Suspicious Activity";
			this.obdelixRibbonSplitButtonSuspiciousActivity.Size = ObroVik.MSO.OBDELIXRibbonXControlSize.RibbonXControlSizeLarge;
			this.obdelixRibbonSplitButtonSuspiciousActivity.OnClick += new ObroVik.MSO.OBDELIXRibbonOnAction_EventHandler(this.ObdelixRibbonSplitButtonSuspiciousActivity_OnClick);
			// 
			// obdelixRibbonMenu5
			// 
			this.obdelixRibbonMenu5.Caption = "obdelixRibbonMenu5";
			this.obdelixRibbonMenu5.Controls.Add(this.obdelixRibbonButtonImportSuspiciousActivity);
			this.obdelixRibbonMenu5.Controls.Add(this.obdelixRibbonButtonCloseIncidents);
			this.obdelixRibbonMenu5.Id = "obdelixRibbonMenu_1ff80969addb4e91a0ccb5f14adb749a";
			this.obdelixRibbonMenu5.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.obdelixRibbonMenu5.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			// 
			// obdelixRibbonButtonImportSuspiciousActivity
			// 
			this.obdelixRibbonButtonImportSuspiciousActivity.Caption = "Import Suspicious Activity Data";
			this.obdelixRibbonButtonImportSuspiciousActivity.Description = "Import Suspicious Activity Data";
			this.obdelixRibbonButtonImportSuspiciousActivity.Id = "obdelixRibbonButton_bcf802651b434e279fb8a67f97534409";
			this.obdelixRibbonButtonImportSuspiciousActivity.Image = 16;
			this.obdelixRibbonButtonImportSuspiciousActivity.ImageList = this.imageListDraberia;
			this.obdelixRibbonButtonImportSuspiciousActivity.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.obdelixRibbonButtonImportSuspiciousActivity.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			this.obdelixRibbonButtonImportSuspiciousActivity.ScreenTip = "Import Suspicious Activity Data";
			this.obdelixRibbonButtonImportSuspiciousActivity.OnClick += new ObroVik.MSO.OBDELIXRibbonOnAction_EventHandler(this.ObdelixRibbonButtonImportSuspiciousActivity_OnClick);
			// 
			// obdelixRibbonButtonCloseIncidents
			// 
			this.obdelixRibbonButtonCloseIncidents.Caption = "Remediate or Close Incidents";
			this.obdelixRibbonButtonCloseIncidents.Description = "Remediate or Close Incidents";
			this.obdelixRibbonButtonCloseIncidents.Id = "obdelixRibbonButton_4f616d23d7624aa480f71a6aa33a07f4";
			this.obdelixRibbonButtonCloseIncidents.Image = 24;
			this.obdelixRibbonButtonCloseIncidents.ImageList = this.imageListDraberia;
			this.obdelixRibbonButtonCloseIncidents.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.obdelixRibbonButtonCloseIncidents.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			this.obdelixRibbonButtonCloseIncidents.ScreenTip = "Remediate or Close Incidents";
			this.obdelixRibbonButtonCloseIncidents.OnClick += new ObroVik.MSO.OBDELIXRibbonOnAction_EventHandler(this.ObdelixRibbonButtonCloseIncidents_OnClick);
			// 
			// obdelixRibbonSeparator4
			// 
			this.obdelixRibbonSeparator4.Id = "obdelixRibbonSeparator_66e0873a1916461f9c2f27065d3de562";
			this.obdelixRibbonSeparator4.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			// 
			// obdelixRibbonButtonEvents
			// 
			this.obdelixRibbonButtonEvents.Caption = "Events";
			this.obdelixRibbonButtonEvents.Description = "Events";
			this.obdelixRibbonButtonEvents.Id = "obdelixRibbonButton_01a2f36a0ab24ecf997b7cef7e13b0d5";
			this.obdelixRibbonButtonEvents.Image = 4;
			this.obdelixRibbonButtonEvents.ImageList = this.imageListDraberia;
			this.obdelixRibbonButtonEvents.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.obdelixRibbonButtonEvents.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			this.obdelixRibbonButtonEvents.ScreenTip = "Events";
			this.obdelixRibbonButtonEvents.Size = ObroVik.MSO.OBDELIXRibbonXControlSize.RibbonXControlSizeLarge;
			this.obdelixRibbonButtonEvents.OnClick += new ObroVik.MSO.OBDELIXRibbonOnAction_EventHandler(this.ObdelixRibbonButtonEvents_OnClick);
			// 
			// obdelixRibbonSeparator5
			// 
			this.obdelixRibbonSeparator5.Id = "obdelixRibbonSeparator_b041915c67c0455898b45ad87acc4275";
			this.obdelixRibbonSeparator5.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			// 
			// obdelixRibbonSplitButtonGroups
			// 
			this.obdelixRibbonSplitButtonGroups.Caption = "Groups";
			this.obdelixRibbonSplitButtonGroups.Controls.Add(this.obdelixRibbonMenu6);
			this.obdelixRibbonSplitButtonGroups.Id = "obdelixRibbonSplitButton_4a0d6a332cc443afbec91b861fdb09ec";
			this.obdelixRibbonSplitButtonGroups.Image = 20;
			this.obdelixRibbonSplitButtonGroups.ImageList = this.imageListDraberia;
			this.obdelixRibbonSplitButtonGroups.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.obdelixRibbonSplitButtonGroups.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			this.obdelixRibbonSplitButtonGroups.Size = ObroVik.MSO.OBDELIXRibbonXControlSize.RibbonXControlSizeLarge;
			this.obdelixRibbonSplitButtonGroups.OnClick += new ObroVik.MSO.OBDELIXRibbonOnAction_EventHandler(ObdelixRibbonSplitButtonGroups_OnClick);
			// 
			// obdelixRibbonMenu6
			// 
			this.obdelixRibbonMenu6.Caption = "obdelixRibbonMenu6";
			this.obdelixRibbonMenu6.Controls.Add(this.ObdelixRibbonButtonImportGroup);
			this.obdelixRibbonMenu6.Controls.Add(this.obdelixRibbonButtonChangeGroupPolicy);
			this.obdelixRibbonMenu6.Id = "obdelixRibbonMenu_c9f81e23a6f14254b638e0d481df3f8a";
			this.obdelixRibbonMenu6.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.obdelixRibbonMenu6.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			// 
			// ObdelixRibbonButtonImportGroup
			// 
			this.ObdelixRibbonButtonImportGroup.Caption = "Import Group Data";
			this.ObdelixRibbonButtonImportGroup.Id = "obdelixRibbonButton_612d7411f0e0496d861ead8dfee2012f";
			this.ObdelixRibbonButtonImportGroup.Image = 20;
			this.ObdelixRibbonButtonImportGroup.ImageList = this.imageListDraberia;
			this.ObdelixRibbonButtonImportGroup.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.ObdelixRibbonButtonImportGroup.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			this.ObdelixRibbonButtonImportGroup.OnClick += new ObroVik.MSO.OBDELIXRibbonOnAction_EventHandler(this.ObdelixRibbonButtonImportGroup_OnClick);
			// 
			// obdelixRibbonButtonChangeGroupPolicy
			// 
			this.obdelixRibbonButtonChangeGroupPolicy.Caption = "Change Group Policy";
			this.obdelixRibbonButtonChangeGroupPolicy.Id = "obdelixRibbonButton_b13fbc43931748f584f28b4ea54f26ed";
			this.obdelixRibbonButtonChangeGroupPolicy.Image = 6;
			this.obdelixRibbonButtonChangeGroupPolicy.ImageList = this.imageListDraberia;
			this.obdelixRibbonButtonChangeGroupPolicy.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.obdelixRibbonButtonChangeGroupPolicy.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			this.obdelixRibbonButtonChangeGroupPolicy.OnClick += new ObroVik.MSO.OBDELIXRibbonOnAction_EventHandler(this.ObdelixRibbonButtonChangeGroupPolicy_OnClick);
			// 
			// obdelixRibbonSeparator6
			// 
			this.obdelixRibbonSeparator6.Id = "obdelixRibbonSeparator_76c8334ec4714cdc883bf672405f69d5";
			this.obdelixRibbonSeparator6.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			// 
			// obdelixRibbonButtonTask
			// 
			this.obdelixRibbonButtonTask.Caption = "Tasks and Jobs";
			this.obdelixRibbonButtonTask.Description = "Tasks";
			this.obdelixRibbonButtonTask.Id = "obdelixRibbonButton_451533526f0e45298285598401e7343a";
			this.obdelixRibbonButtonTask.Image = 11;
			this.obdelixRibbonButtonTask.ImageList = this.imageListDraberia;
			this.obdelixRibbonButtonTask.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.obdelixRibbonButtonTask.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			this.obdelixRibbonButtonTask.ScreenTip = "Tasks";
			this.obdelixRibbonButtonTask.Size = OBDELIXRibbonXControlSize.RibbonXControlSizeLarge;
			this.obdelixRibbonButtonTask.OnClick += new OBDELIXRibbonOnAction_EventHandler(this.ObdelixRibbonButtonTask_OnClick);
			// 
			// obdelixRibbonSeparator7
			// 
			this.obdelixRibbonSeparator7.Id = "obdelixRibbonSeparator_8cf59a986a5449bdbd5020b268856e96";
			this.obdelixRibbonSeparator7.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			// 
			// obdelixRibbonButtonObjects
			// 
			this.obdelixRibbonButtonObjects.Caption = "Other Objects";
			this.obdelixRibbonButtonObjects.Description = "Other Objects";
			this.obdelixRibbonButtonObjects.Id = "obdelixRibbonButton_f30201fa415d47328b14b4485c3a0705";
			this.obdelixRibbonButtonObjects.Image = 5;
			this.obdelixRibbonButtonObjects.ImageList = this.imageListDraberia;
			this.obdelixRibbonButtonObjects.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.obdelixRibbonButtonObjects.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			this.obdelixRibbonButtonObjects.ScreenTip = "Other Objects";
			this.obdelixRibbonButtonObjects.Size = OBDELIXRibbonXControlSize.RibbonXControlSizeLarge;
			this.obdelixRibbonButtonObjects.OnClick += new OBDELIXRibbonOnAction_EventHandler(this.ImportAnyObjects_OnClick);
			// 
			// obdelixRibbonGroup3
			// 
			this.obdelixRibbonGroup3.Caption = "Reset";
			this.obdelixRibbonGroup3.Controls.Add(this.obdelixRibbonButtonResetWorksheets);
			this.obdelixRibbonGroup3.Id = "obdelixRibbonGroup_e978c5c6274c4dcda4648272a9598096";
			this.obdelixRibbonGroup3.Image = 14;
			this.obdelixRibbonGroup3.ImageList = imageListDraberia;
			this.obdelixRibbonGroup3.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.obdelixRibbonGroup3.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			//
			// obdelixRibbonButtonResetWorksheets
			//
			this.obdelixRibbonButtonResetWorksheets.Caption = "Delete Worksheets";
			this.obdelixRibbonButtonResetWorksheets.Description = "Delete all imported worksheets";
			this.obdelixRibbonButtonResetWorksheets.Id = "obdelixRibbonButton_20953d03f9e843b69b9679ed78bc4a4b";
			this.obdelixRibbonButtonResetWorksheets.Image = 14;
			this.obdelixRibbonButtonResetWorksheets.ImageList = this.imageListDraberia;
			this.obdelixRibbonButtonResetWorksheets.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.obdelixRibbonButtonResetWorksheets.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			this.obdelixRibbonButtonResetWorksheets.ScreenTip = "Delete all imported worksheets";
			this.obdelixRibbonButtonResetWorksheets.Size = OBDELIXRibbonXControlSize.RibbonXControlSizeLarge;
			this.obdelixRibbonButtonResetWorksheets.OnClick += new OBDELIXRibbonOnAction_EventHandler(this.ObdelixRibbonButtonResetWorksheets_OnClick);

			// 
			// obdelixRibbonGroup2
			// 
			this.obdelixRibbonGroup2.Caption = "Other Functions";
			this.obdelixRibbonGroup2.Controls.Add(this.obdelixRibbonSplitButton1);
			this.obdelixRibbonGroup2.Controls.Add(this.obdelixRibbonSeparator8);
			this.obdelixRibbonGroup2.Controls.Add(this.obdelixRibbonSplitButtonReport);
			this.obdelixRibbonGroup2.Controls.Add(this.obdelixRibbonSeparator9);
			this.obdelixRibbonGroup2.Controls.Add(this.obdelixRibbonButtonAPI);
			this.obdelixRibbonGroup2.Controls.Add(this.obdelixRibbonSeparator10);
			this.obdelixRibbonGroup2.Controls.Add(this.obdelixRibbonButtonConfig);
			this.obdelixRibbonGroup2.Controls.Add(this.obdelixRibbonSeparator11);
			this.obdelixRibbonGroup2.Controls.Add(this.obdelixRibbonButtonAbout);
			this.obdelixRibbonGroup2.Id = "obdelixRibbonGroup_845184bedeaf4ad3a629fa2de88b048e";
			this.obdelixRibbonGroup2.Image = 6;
			this.obdelixRibbonGroup2.ImageList = this.imageListDraberia;
			this.obdelixRibbonGroup2.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.obdelixRibbonGroup2.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			// 
			// obdelixRibbonSplitButton1
			// 
			this.obdelixRibbonSplitButton1.Caption = "Misc Functions";
			this.obdelixRibbonSplitButton1.Controls.Add(this.obdelixRibbonMenu1);
			this.obdelixRibbonSplitButton1.Description = "Misc Functions";
			this.obdelixRibbonSplitButton1.Id = "obdelixRibbonSplitButton_9752c91612464d13a18e71a38c64e6ee";
			this.obdelixRibbonSplitButton1.Image = 6;
			this.obdelixRibbonSplitButton1.ImageList = this.imageListDraberia;
			this.obdelixRibbonSplitButton1.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.obdelixRibbonSplitButton1.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			this.obdelixRibbonSplitButton1.ScreenTip = "Misc Functions";
			this.obdelixRibbonSplitButton1.Size = OBDELIXRibbonXControlSize.RibbonXControlSizeLarge;
			// 
			// obdelixRibbonMenu1
			// 
			this.obdelixRibbonMenu1.Caption = "obdelixRibbonMenu1";
			this.obdelixRibbonMenu1.Controls.Add(this.obdelixRibbonMenuSeparator2);
			this.obdelixRibbonMenu1.Controls.Add(this.obdelixRibbonButtonDeleteEndpoints);
			this.obdelixRibbonMenu1.Controls.Add(this.obdelixRibbonButtonDelDupEndpoints2);
			this.obdelixRibbonMenu1.Controls.Add(this.obdelixRibbonButtonMoveEndpoints2);
			this.obdelixRibbonMenu1.Controls.Add(this.obdelixRibbonMenuSeparator3);
			this.obdelixRibbonMenu1.Controls.Add(this.obdelixRibbonButtonBulkLoadExclusions);
			this.obdelixRibbonMenu1.Controls.Add(this.obdelixRibbonMenuSeparator4);
			this.obdelixRibbonMenu1.Controls.Add(this.obdelixRibbonButtonRestoreQuarantine);
			this.obdelixRibbonMenu1.Controls.Add(this.obdelixRibbonMenuSeparator6);
			this.obdelixRibbonMenu1.Controls.Add(this.ObdelixRibbonButtonChangeGroupPolicies);
			this.obdelixRibbonMenu1.Controls.Add(this.obdelixRibbonMenuSeparator7);
			this.obdelixRibbonMenu1.Controls.Add(this.ObdelixRibbonButtonEditGroupsSchedule);
			this.obdelixRibbonMenu1.Description = "obdelixRibbonMenu1";
			this.obdelixRibbonMenu1.Id = "obdelixRibbonMenu_4d025e7c6cfa40e5b8016211998dfcfe";
			this.obdelixRibbonMenu1.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.obdelixRibbonMenu1.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			this.obdelixRibbonMenu1.ScreenTip = "Delete Endpoints";
			this.obdelixRibbonMenu1.Title = "obdelixRibbonMenu1";
			// 
			// obdelixRibbonMenuSeparator2
			// 
			this.obdelixRibbonMenuSeparator2.Caption = "Endpoints";
			this.obdelixRibbonMenuSeparator2.Id = "obdelixRibbonMenuSeparator_feb7316446b1497a94a1b584a1105c7a";
			this.obdelixRibbonMenuSeparator2.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			// 
			// obdelixRibbonButtonDeleteEndpoints
			// 
			this.obdelixRibbonButtonDeleteEndpoints.Caption = "Delete Inactive Endpoints";
			this.obdelixRibbonButtonDeleteEndpoints.Description = "Delete Inactive Endpoints";
			this.obdelixRibbonButtonDeleteEndpoints.Id = "obdelixRibbonButton_2cd059aff2984429968f07fde411590b";
			this.obdelixRibbonButtonDeleteEndpoints.Image = 12;
			this.obdelixRibbonButtonDeleteEndpoints.ImageList = this.imageListDraberia;
			this.obdelixRibbonButtonDeleteEndpoints.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.obdelixRibbonButtonDeleteEndpoints.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			this.obdelixRibbonButtonDeleteEndpoints.ScreenTip = "Delete Inactive Endpoints";
			this.obdelixRibbonButtonDeleteEndpoints.OnClick += new ObroVik.MSO.OBDELIXRibbonOnAction_EventHandler(this.ObdelixRibbonButtonDeleteEndpoints_OnClick);
			// 
			// obdelixRibbonButtonDelDupEndpoints2
			// 
			this.obdelixRibbonButtonDelDupEndpoints2.Caption = "Delete Duplicate Endpoints";
			this.obdelixRibbonButtonDelDupEndpoints2.Description = "Delete Duplicate Endpoints";
			this.obdelixRibbonButtonDelDupEndpoints2.Id = "obdelixRibbonButton_6742db5103a5432f83b316ef3c21792f";
			this.obdelixRibbonButtonDelDupEndpoints2.Image = 25;
			this.obdelixRibbonButtonDelDupEndpoints2.ImageList = this.imageListDraberia;
			this.obdelixRibbonButtonDelDupEndpoints2.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.obdelixRibbonButtonDelDupEndpoints2.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			this.obdelixRibbonButtonDelDupEndpoints2.ScreenTip = "Delete Duplicate Endpoints";
			this.obdelixRibbonButtonDelDupEndpoints2.OnClick += new ObroVik.MSO.OBDELIXRibbonOnAction_EventHandler(this.ObdelixRibbonButtonDelDupEndpoints2_OnClick);
			// 
			// obdelixRibbonButtonMoveEndpoints2
			// 
			this.obdelixRibbonButtonMoveEndpoints2.Caption = "Move Endpoints";
			this.obdelixRibbonButtonMoveEndpoints2.Description = "Move Endpoints";
			this.obdelixRibbonButtonMoveEndpoints2.Id = "obdelixRibbonButton_4e50b6aab9214915a4f2edd2382ed4a6";
			this.obdelixRibbonButtonMoveEndpoints2.Image = 22;
			this.obdelixRibbonButtonMoveEndpoints2.ImageList = this.imageListDraberia;
			this.obdelixRibbonButtonMoveEndpoints2.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.obdelixRibbonButtonMoveEndpoints2.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			this.obdelixRibbonButtonMoveEndpoints2.OnClick += new ObroVik.MSO.OBDELIXRibbonOnAction_EventHandler(this.ObdelixRibbonButtonMoveEndpoints2_OnClick);
			// 
			// obdelixRibbonMenuSeparator3
			// 
			this.obdelixRibbonMenuSeparator3.Caption = "Exclusions";
			this.obdelixRibbonMenuSeparator3.Id = "obdelixRibbonMenuSeparator_bfd2e77aa43b479ebb0040288c9e0fe1";
			this.obdelixRibbonMenuSeparator3.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			// 
			// obdelixRibbonButtonBulkLoadExclusions
			// 
			this.obdelixRibbonButtonBulkLoadExclusions.Caption = "Load Exclusions";
			this.obdelixRibbonButtonBulkLoadExclusions.Description = "Load Exclusions";
			this.obdelixRibbonButtonBulkLoadExclusions.Id = "obdelixRibbonButton_b7d249dd2abb4e41a3755663d7ad70c6";
			this.obdelixRibbonButtonBulkLoadExclusions.Image = 18;
			this.obdelixRibbonButtonBulkLoadExclusions.ImageList = this.imageListDraberia;
			this.obdelixRibbonButtonBulkLoadExclusions.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.obdelixRibbonButtonBulkLoadExclusions.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			this.obdelixRibbonButtonBulkLoadExclusions.ScreenTip = "Load Exclusions";
			this.obdelixRibbonButtonBulkLoadExclusions.OnClick += new ObroVik.MSO.OBDELIXRibbonOnAction_EventHandler(this.ObdelixRibbonButtonBulkLoadExclusions_OnClick);
			// 
			// obdelixRibbonMenuSeparator4
			// 
			this.obdelixRibbonMenuSeparator4.Caption = "Quarantine";
			this.obdelixRibbonMenuSeparator4.Id = "obdelixRibbonMenuSeparator_0e497958327b4d34b7740461964fbd6a";
			this.obdelixRibbonMenuSeparator4.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			// 
			// obdelixRibbonButtonRestoreQuarantine
			// 
			this.obdelixRibbonButtonRestoreQuarantine.Caption = "Restore or Delete Quarantine";
			this.obdelixRibbonButtonRestoreQuarantine.Description = "Restore or Delete Quarantine";
			this.obdelixRibbonButtonRestoreQuarantine.Id = "obdelixRibbonButton_00f49979dc764072b99c24cddf9a32b3";
			this.obdelixRibbonButtonRestoreQuarantine.Image = 3;
			this.obdelixRibbonButtonRestoreQuarantine.ImageList = this.imageListDraberia;
			this.obdelixRibbonButtonRestoreQuarantine.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.obdelixRibbonButtonRestoreQuarantine.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			this.obdelixRibbonButtonRestoreQuarantine.ScreenTip = "Restore or Delete Quarantine";
			this.obdelixRibbonButtonRestoreQuarantine.OnClick += new ObroVik.MSO.OBDELIXRibbonOnAction_EventHandler(this.ObdelixRibbonButtonRestoreQuarantine_OnClick);
			// 
			// obdelixRibbonMenuSeparator6
			// 
			this.obdelixRibbonMenuSeparator6.Caption = "Groups";
			this.obdelixRibbonMenuSeparator6.Id = "obdelixRibbonMenuSeparator_f6b5e89c54dc4031b23ada7399cbbcf5";
			this.obdelixRibbonMenuSeparator6.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			// 
			// ObdelixRibbonButtonChangeGroupPolicies
			// 
			this.ObdelixRibbonButtonChangeGroupPolicies.Caption = "Change Group Policy";
			this.ObdelixRibbonButtonChangeGroupPolicies.Id = "obdelixRibbonButton_ecb68d4d35364a9c9960890bbe3a97c4";
			this.ObdelixRibbonButtonChangeGroupPolicies.Image = 6;
			this.ObdelixRibbonButtonChangeGroupPolicies.ImageList = this.imageListDraberia;
			this.ObdelixRibbonButtonChangeGroupPolicies.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.ObdelixRibbonButtonChangeGroupPolicies.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			this.ObdelixRibbonButtonChangeGroupPolicies.OnClick += new ObroVik.MSO.OBDELIXRibbonOnAction_EventHandler(this.ObdelixRibbonButtonChangeGroupPolicies_OnClick);
			// 
			// obdelixRibbonMenuSeparator7
			// 
			this.obdelixRibbonMenuSeparator7.Caption = "Schedules";
			this.obdelixRibbonMenuSeparator7.Id = "obdelixRibbonMenuSeparator_3e0a97a0f5374d6cb67d2672bf678953";
			this.obdelixRibbonMenuSeparator7.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			// 
			// ObdelixRibbonButtonEditGroupsSchedule
			// 
			this.ObdelixRibbonButtonEditGroupsSchedule.Caption = "Edit Groups in Schedule";
			this.ObdelixRibbonButtonEditGroupsSchedule.Id = "obdelixRibbonButton_e2ec4a2abecf48838096a7969123f4f3";
			this.ObdelixRibbonButtonEditGroupsSchedule.Image = 23;
			this.ObdelixRibbonButtonEditGroupsSchedule.ImageList = this.imageListDraberia;
			this.ObdelixRibbonButtonEditGroupsSchedule.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.ObdelixRibbonButtonEditGroupsSchedule.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			this.ObdelixRibbonButtonEditGroupsSchedule.OnClick += new ObroVik.MSO.OBDELIXRibbonOnAction_EventHandler(this.ObdelixRibbonButtonEditGroupsSchedule_OnClick);
			// 
			// obdelixRibbonSeparator8
			// 
			this.obdelixRibbonSeparator8.Id = "obdelixRibbonSeparator_f6fde818c02f4ec59ffc6c7dfb8f1ac6";
			this.obdelixRibbonSeparator8.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			// 
			// obdelixRibbonSplitButtonReport
			// 
			this.obdelixRibbonSplitButtonReport.Caption = "Summary Report";
			this.obdelixRibbonSplitButtonReport.Controls.Add(this.obdelixRibbonMenu4);
			this.obdelixRibbonSplitButtonReport.Id = "obdelixRibbonSplitButton_b27b49bc3dd9400bb1e2e22debe64ff8";
			this.obdelixRibbonSplitButtonReport.Image = 7;
			this.obdelixRibbonSplitButtonReport.ImageList = this.imageListDraberia;
			this.obdelixRibbonSplitButtonReport.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.obdelixRibbonSplitButtonReport.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			this.obdelixRibbonSplitButtonReport.Size = ObroVik.MSO.OBDELIXRibbonXControlSize.RibbonXControlSizeLarge;
			this.obdelixRibbonSplitButtonReport.OnClick += new ObroVik.MSO.OBDELIXRibbonOnAction_EventHandler(this.ObdelixRibbonSplitButtonReport_OnClick);
			// 
			// obdelixRibbonMenu4
			// 
			this.obdelixRibbonMenu4.Caption = "obdelixRibbonMenu4";
			this.obdelixRibbonMenu4.Controls.Add(this.obdelixRibbonButtonReport);
			this.obdelixRibbonMenu4.Controls.Add(this.obdelixRibbonButtonSchedules);
			this.obdelixRibbonMenu4.Id = "obdelixRibbonMenu_3977428cb002492e90fdb78a326b277d";
			this.obdelixRibbonMenu4.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.obdelixRibbonMenu4.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			// 
			// obdelixRibbonButtonReport
			// 
			this.obdelixRibbonButtonReport.Caption = "Summary Report";
			this.obdelixRibbonButtonReport.Description = "Summary Report";
			this.obdelixRibbonButtonReport.Id = "obdelixRibbonButton_99afabcf78c843738ce5fef02c81d2ac";
			this.obdelixRibbonButtonReport.Image = 7;
			this.obdelixRibbonButtonReport.ImageList = this.imageListDraberia;
			this.obdelixRibbonButtonReport.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.obdelixRibbonButtonReport.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			this.obdelixRibbonButtonReport.ScreenTip = "Summary Report";
			this.obdelixRibbonButtonReport.Size = ObroVik.MSO.OBDELIXRibbonXControlSize.RibbonXControlSizeLarge;
			this.obdelixRibbonButtonReport.OnClick += new ObroVik.MSO.OBDELIXRibbonOnAction_EventHandler(this.ExecutiveReport_OnClick);
			// 
			// obdelixRibbonButtonSchedules
			// 
			this.obdelixRibbonButtonSchedules.Caption = "View Schedules";
			this.obdelixRibbonButtonSchedules.Description = "View Schedules";
			this.obdelixRibbonButtonSchedules.Id = "obdelixRibbonButton_b780d9eb009f4925a79ecac947c013ab";
			this.obdelixRibbonButtonSchedules.Image = 23;
			this.obdelixRibbonButtonSchedules.ImageList = this.imageListDraberia;
			this.obdelixRibbonButtonSchedules.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.obdelixRibbonButtonSchedules.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			this.obdelixRibbonButtonSchedules.ScreenTip = "View Schedules";
			this.obdelixRibbonButtonSchedules.OnClick += new ObroVik.MSO.OBDELIXRibbonOnAction_EventHandler(this.ObdelixRibbonButtonSchedules_OnClick);
			// 
			// obdelixRibbonSeparator9
			// 
			this.obdelixRibbonSeparator9.Id = "obdelixRibbonSeparator_537446993a294e64b199fc836abd2acb";
			this.obdelixRibbonSeparator9.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			// 
			// obdelixRibbonButtonAPI
			// 
			this.obdelixRibbonButtonAPI.Caption = "Show API Details";
			this.obdelixRibbonButtonAPI.Description = "Show API Details";
			this.obdelixRibbonButtonAPI.Id = "obdelixRibbonButton_3029181719874bab9a8ca3672be98019";
			this.obdelixRibbonButtonAPI.Image = 8;
			this.obdelixRibbonButtonAPI.ImageList = this.imageListDraberia;
			this.obdelixRibbonButtonAPI.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.obdelixRibbonButtonAPI.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			this.obdelixRibbonButtonAPI.ScreenTip = "Show API Details";
			this.obdelixRibbonButtonAPI.Size = ObroVik.MSO.OBDELIXRibbonXControlSize.RibbonXControlSizeLarge;
			this.obdelixRibbonButtonAPI.OnClick += new ObroVik.MSO.OBDELIXRibbonOnAction_EventHandler(this.ButtonShowAPI_OnClick);
			// 
			// obdelixRibbonSeparator10
			// 
			this.obdelixRibbonSeparator10.Id = "obdelixRibbonSeparator_fe703bb22cf24a149d30c6645e082b94";
			this.obdelixRibbonSeparator10.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			// 
			// obdelixRibbonButtonConfig
			// 
			this.obdelixRibbonButtonConfig.Caption = "Configuration and Options";
			this.obdelixRibbonButtonConfig.Description = "Configuration and Options";
			this.obdelixRibbonButtonConfig.Id = "obdelixRibbonButton_d9e96c68bc444ee19bd795dca500027d";
			this.obdelixRibbonButtonConfig.Image = 15;
			this.obdelixRibbonButtonConfig.ImageList = this.imageListDraberia;
			this.obdelixRibbonButtonConfig.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.obdelixRibbonButtonConfig.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			this.obdelixRibbonButtonConfig.ScreenTip = "Configuration and Options";
			this.obdelixRibbonButtonConfig.Size = ObroVik.MSO.OBDELIXRibbonXControlSize.RibbonXControlSizeLarge;
			this.obdelixRibbonButtonConfig.OnClick += new ObroVik.MSO.OBDELIXRibbonOnAction_EventHandler(this.ObdelixRibbonButtonConfig_OnClick);
			// 
			// obdelixRibbonSeparator11
			// 
			this.obdelixRibbonSeparator11.Id = "obdelixRibbonSeparator_241436812fb74aa6a3e7b3f3bea51adf";
			this.obdelixRibbonSeparator11.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			// 
			// obdelixRibbonButtonAbout
			// 
			this.obdelixRibbonButtonAbout.Caption = "About Excel Addin";
			this.obdelixRibbonButtonAbout.Description = "Some Information About the SylaRio";
			this.obdelixRibbonButtonAbout.Id = "obdelixRibbonButton_7954cb173c2443c3b4f781b54e2fcb74";
			this.obdelixRibbonButtonAbout.Image = 10;
			this.obdelixRibbonButtonAbout.ImageList = this.imageListDraberia;
			this.obdelixRibbonButtonAbout.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.obdelixRibbonButtonAbout.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			this.obdelixRibbonButtonAbout.ScreenTip = "Some Information About the SylaRio";
			this.obdelixRibbonButtonAbout.Size = ObroVik.MSO.OBDELIXRibbonXControlSize.RibbonXControlSizeLarge;
			this.obdelixRibbonButtonAbout.OnClick += new ObroVik.MSO.OBDELIXRibbonOnAction_EventHandler(this.ObdelixRibbonButtonAbout_OnClick);
			// 
			// obdelixRibbonGroup4
			// 
			this.obdelixRibbonGroup4.Caption = "Login";
			this.obdelixRibbonGroup4.Controls.Add(this.obdelixRibbonButtonLogin);
			this.obdelixRibbonGroup4.Controls.Add(this.obdelixRibbonSeparator12);
			this.obdelixRibbonGroup4.Controls.Add(this.obdelixRibbonLabel1);
			this.obdelixRibbonGroup4.Controls.Add(this.obdelixRibbonLabel2);
			this.obdelixRibbonGroup4.Controls.Add(this.obdelixRibbonLabel3);
			this.obdelixRibbonGroup4.Id = "obdelixRibbonGroup_e0df36b56641454ba337a385868d234c";
			this.obdelixRibbonGroup4.Image = 9;
			this.obdelixRibbonGroup4.ImageList = this.imageListDraberia;
			this.obdelixRibbonGroup4.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.obdelixRibbonGroup4.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			// 
			// obdelixRibbonButtonLogin
			// 
			this.obdelixRibbonButtonLogin.Caption = "Cloud Server Login";
			this.obdelixRibbonButtonLogin.Description = "Cloud Server Login";
			this.obdelixRibbonButtonLogin.Id = "obdelixRibbonButton_a7012dff158c4e15926ce96980b13f61";
			this.obdelixRibbonButtonLogin.Image = 9;
			this.obdelixRibbonButtonLogin.ImageList = this.imageListDraberia;
			this.obdelixRibbonButtonLogin.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.obdelixRibbonButtonLogin.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			this.obdelixRibbonButtonLogin.ScreenTip = "Cloud Server Login";
			this.obdelixRibbonButtonLogin.Size = ObroVik.MSO.OBDELIXRibbonXControlSize.RibbonXControlSizeLarge;
			this.obdelixRibbonButtonLogin.OnClick += new ObroVik.MSO.OBDELIXRibbonOnAction_EventHandler(this.ObdelixRibbonButtonLogin_OnClick);
			// 
			// obdelixRibbonSeparator12
			// 
			this.obdelixRibbonSeparator12.Id = "obdelixRibbonSeparator_89e7417aa4ee47db9071c57badf13d09";
			this.obdelixRibbonSeparator12.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			// 
			// obdelixRibbonLabel1
			// 
			this.obdelixRibbonLabel1.Id = "obdelixRibbonLabel_a9b48acba1ff4a7499f58ab97ee34646";
			this.obdelixRibbonLabel1.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			// 
			// obdelixRibbonLabel2
			// 
			this.obdelixRibbonLabel2.Id = "obdelixRibbonLabel_9548cce728b04ea7828b5c5ace50616a";
			this.obdelixRibbonLabel2.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			// 
			// obdelixRibbonLabel3
			// 
			this.obdelixRibbonLabel3.Caption = "Not logged in";
			this.obdelixRibbonLabel3.Id = "obdelixRibbonLabel_300d5e25c82145f1ae3d6369d6a7499d";
			this.obdelixRibbonLabel3.Ribbons = ObroVik.MSO.OBDELIXRibbons.msrExcelWorkbook;
			// 
			// AddinModule
			// 
			this.AddinName = "SylaRio";
			this.SupportedApps = ObroVik.MSO.OBDELIXOfficeHostApp.ohaExcel;
			this.AddinInitialize += new ObroVik.MSO.OBDELIXEvents_EventHandler(this.AddinModule_AddinInitialize);

		}
	}
}
