/*
 * Shows one egg grader's settings, loaded by id when the dialog opens. The constructor takes its
 * services from the ServiceLocator and binds the view to itself. It then starts InitializeAsync
 * without awaiting it, so the window shows at once and EggGrader fills in later. A grader that is
 * not found leaves EggGrader null. A load error is shown in a message dialog. Cancel closes the
 * window with a false result.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Shared.Common.Entities;
using Shared.Common.Models;
using Shared.DI.Infrastructure;
using Shared.Interfaces;
using Shared.Ui.Enums;
using Shared.Ui.Interfaces;
using Shared.Util;
using Shared.Wpf.Components;

namespace Shared.Client.Wpf.TerminalDialogs;

/// <summary>
/// Shows the settings of an egg grader: its tracks, lanes, accumulator, locations and lane groups.
/// </summary>
[ObservableObject]
public partial class EggGraderSettingsDialog : TerminalDialog
{
    private readonly IEggGraderService _eggGraderService;
    private readonly IMessageDialogService _messageDialogService;
    private readonly IUIThreadHelper _uiThreadHelper;

    [ObservableProperty]
    private EggGraderModel? eggGrader;

    public EggGraderSettingsDialog(Guid eggGraderId)
    {
        InitializeComponent();

        _eggGraderService = ServiceLocator.GetRequiredService<IEggGraderService>();
        _messageDialogService = ServiceLocator.GetRequiredService<IMessageDialogService>();
        _uiThreadHelper = ServiceLocator.GetRequiredService<IUIThreadHelper>();

        DataContext = this;

        _ = InitializeAsync(eggGraderId);
    }

    private async Task InitializeAsync(Guid eggGraderId)
    {
        try
        {
            EggGrader? eggGrader = await _eggGraderService.FindByIdAsync(eggGraderId, EggGraderUtil.EditIncludes);
            // The service call may finish off the UI thread, so the model is created and assigned
            // through the UI thread helper. The bound controls then get the change notification on
            // the right thread.
            _uiThreadHelper.RunOnUIThread(() => { EggGrader = eggGrader == null ? null : new EggGraderModel(eggGrader); });
        }
        catch (Exception ex)
        {
            _messageDialogService.Show($"Erro ao inicializar: {ex.Message}", "Erro", MessageDialogButton.OK, MessageDialogIcon.Error);
        }
    }

    [RelayCommand]
    private void Cancel()
    {
        DialogResult = false;
    }
}
