using Elnerex;

namespace WebServices.AddIn
{
    partial class WebServicesAddIn
    {
        /// <summary>
        /// Puts the Import Web Part button in a group of the host's Tools tab, making the tab when
        /// the host has none.
        /// </summary>
        void AddRibbonControls()
        {
            _ribbonTab = _application.Ribbon.FindTab(ToolsRibbonTabUri);
            if (_ribbonTab == null)
            {
                _ribbonTab = _application.Ribbon.AddTab(ToolsRibbonTabTitle, ToolsRibbonTabUri);
                _newRibbonTabCreated = true;
            }

            _ribbonGroup = _ribbonTab.AddGroup(Utility.GetResourceString("WebServicesRibbonTabGroup"));

            _importWebPartCommand = _application.Commands.Add(ProgId, IMPORT_WEB_PART_COMMAND_NAME);
            _importWebPartCommand.Caption = IMPORT_WEB_PART_COMMAND_TITLE;
            _importWebPartCommand.ToolTip = Utility.GetResourceString("WebServicesTooltip");
            _importWebPartCommand.Click += _importWebPartCommand_Click;
            _importWebPartCommand.UpdateState += _command_UpdateState;

            _importWebPartButton = _ribbonGroup.AddButton(_importWebPartCommand);
        }

        /// <summary>
        /// Removes what AddRibbonControls made; the Tools tab goes only when the add-in made it.
        /// </summary>
        void RemoveRibbonControls()
        {
            _importWebPartButton.Delete();
            _ribbonGroup.Delete();
            if (_newRibbonTabCreated)
                _ribbonTab.Delete();

            _importWebPartCommand.Click -= _importWebPartCommand_Click;
            _importWebPartCommand.UpdateState -= _command_UpdateState;
            _importWebPartCommand.Delete();
        }
    }
}
