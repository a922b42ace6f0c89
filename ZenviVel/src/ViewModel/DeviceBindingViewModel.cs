/*
 * Presents one monitor's cloud binding status and turns the user's actions on it into published
 * messages. The constructor loads the stored setting for the model and serial number and
 * subscribes to bind results, and Update rereads that setting later. The binding commands build a
 * BindActionData, sometimes after a confirmation dialog, and pass it to SendBindData, which
 * publishes it only when a network is available. RequestUnlock instead stores a timestamp and
 * publishes its own unlock model. Results come back through UpdateBindState, which reports errors
 * for this serial number only.
 */
using System;
using System.Windows;
using System.Windows.Input;
using ZenviVel.Utilities;
using ZenviVel.Commands;
using ZenviVel.ZenviVelApp.Interface;
using ZenviVel.Models;
using Newtonsoft.Json;
using Microsoft.Extensions.Logging;
using ZenviVel.MessageBroker;
using ZenviVel.ProArtAgentApp.AIOTDevice.APIORM;
using ZenviVel.Language;

namespace ZenviVel.ViewModel
{
    public class DeviceBindingViewModel : ViewModelBase
    {
        /// <summary>
        /// Raw bind state; the availability checks below compare it with literal values and with
        /// DeviceBindState.IOTActivated.
        /// </summary>
        private int bindingState = 0;
        private readonly string modelName = string.Empty;
        private readonly string serialNumber = string.Empty;
        private string owner = string.Empty;

        private bool profileLock = false;
        private bool taskLock = false;

        private bool waitingFlag = false;

        private readonly IProArtMessageCenter messageCenter;

        private readonly ILogger logger;

        private readonly IDialogInterface dialogInterface;

        /// <summary>
        /// When true, leaving management is never offered, whatever the bind state.
        /// </summary>
        private readonly bool massDepolyFlag;

        public DeviceBindingViewModel(
                string modelName, string serialNumber,
                IDialogInterface dialogInterface,
                IProArtMessageCenter messageCenter,
                ILogger logger,
                bool massDepoly = false)
        {
            this.messageCenter = messageCenter;
            this.logger = logger;

            this.modelName = modelName;
            this.serialNumber = serialNumber;

            this.dialogInterface = dialogInterface;

            // Every bind result published after this point reaches UpdateBindState, which does its
            // own filtering by serial number; the finalizer removes this same handler.
            this.messageCenter.Subscribe<BindResultData>(UpdateBindState, true);

            massDepolyFlag = massDepoly;

            // When no setting is found, the defaults stay: state 0, an empty owner and both locks
            // false.
            DisplayConfigSetting displaySetting = DisplayConfigSetting.GetMonitorSetting(this.modelName, this.serialNumber);
            if (displaySetting != null)
            {
                // State and owner are written to the fields directly, so they raise no change
                // notification. The locks go through their setters, which notify only when the
                // stored value is true, because the defaults are false.
                this.bindingState = displaySetting.BindState;
                this.owner = displaySetting.Owner;

                this.ProfileLock = displaySetting.OSDProfileLock;
                this.TaskLock = displaySetting.TaskLock;
            }
        }
        ~DeviceBindingViewModel()
        {
            // Removes the handler that the constructor registered; this runs only when the object
            // is finalized.
            messageCenter.Unsubscribe<BindResultData>(UpdateBindState);
        }
        /// <summary>
        /// Rereads the stored setting and assigns through the property setters, so bound views are
        /// told about each value that changed. When no setting is found, every value stays as it
        /// was.
        /// </summary>
        public void Update()
        {
            DisplayConfigSetting displaySetting = DisplayConfigSetting.GetMonitorSetting(this.modelName, this.serialNumber);
            if (displaySetting != null)
            {
                this.BindState = displaySetting.BindState;
                this.Owner = displaySetting.Owner;

                this.ProfileLock = displaySetting.OSDProfileLock;
                this.TaskLock = displaySetting.TaskLock;
            }
        }
        public string ModelName { get => modelName; }
        public string SerialNumber { get => serialNumber; }
        public string Owner { get => owner; set => SetValue(ref owner, value); }
        public int BindState { get => bindingState; set => SetValue(ref bindingState, value); }
        public bool ProfileLock { get => profileLock; set => SetValue(ref profileLock, value); }
        public bool TaskLock { get => taskLock; set => SetValue(ref taskLock, value); }
        private string _bindingCode = string.Empty;
        /// <summary>
        /// Code typed by the user; a null or empty value disables the submit command.
        /// </summary>
        public string BindingCode { get => _bindingCode; set => SetValue(ref _bindingCode, value); }

        #region ICommand
        /// <summary>
        /// Each command is created on first access and then cached, so the view always binds to the
        /// same instance. Its availability lambda reads the current properties each time it is
        /// evaluated.
        /// </summary>
        private ICommand _submitdBindingCodeCommand;
        public ICommand SubmitBindingCodeCommand
        {
            get
            {
                return _submitdBindingCodeCommand
                       ?? (_submitdBindingCodeCommand = new RelayCommand(
                           () => { SubmitBindingCode(); },
                           () => CanExecuteSubmitBindingCode));
            }

        }
        private ICommand _cancelSubmitBindingCodeCommand;

        public ICommand CancelSubmitBindingCodeCommand
        {
            get
            {
                return _cancelSubmitBindingCodeCommand
                       ?? (_cancelSubmitBindingCodeCommand = new RelayCommand(
                           () => { CancelSubmitBindingCode(); },
                           () => CanExecuteCancelSubmitBindingCode));
            }
        }

        private ICommand _leaveManagementCommand;
        public ICommand LeaveManagementCommand
        {
            get
            {
                return _leaveManagementCommand
                       ?? (_leaveManagementCommand = new RelayCommand(
                           () => { LeaveManagement(); },
                           () => CanLeaveManagement));
            }
        }

        private ICommand _approvalInvitedCommand;
        public ICommand ApprovalInvitedCommand
        {
            get
            {
                return _approvalInvitedCommand
                       ?? (_approvalInvitedCommand = new RelayCommand(
                           () => { ReplyInvitedApproval(); },
                           () => CanReplyInvited));
            }
        }

        private ICommand _rejectInvitedCommand;

        public ICommand RejectInvitedCommand
        {
            get
            {
                return _rejectInvitedCommand
                       ?? (_rejectInvitedCommand = new RelayCommand(
                           () => { RelayInvitedRejected(); },
                           () => CanReplyInvited));
            }
        }

        private ICommand _responseRejectCommand;

        public ICommand ResponseRejectCommand
        {
            get
            {
                return _responseRejectCommand
                       ?? (_responseRejectCommand = new RelayCommand(
                           () => { ResponseReject(); },
                           () => CanResponseReject));
            }
        }

        private ICommand _requestUnlockCommand;
        public ICommand RequestUnlockCommand
        {
            get
            {
                return _requestUnlockCommand
                       ?? (_requestUnlockCommand = new RelayCommand(
                           () => { RequestUnlock(); },
                           () => CanRequestUnlock));
            }
        }
        #endregion
        public bool CanExecuteSubmitBindingCode => !String.IsNullOrEmpty(BindingCode);
        /// <summary>
        /// Sends the binding code as currently entered, with this monitor's serial number as the
        /// device.
        /// </summary>
        private void SubmitBindingCode()
        {
            BindActionData eventArgs = new BindActionData
            {
                action = BindingCommand.SubmitBindingCode,
                device = SerialNumber,
                code = BindingCode
            };
            SendBindData(eventArgs);
        }
        /// <summary>
        /// Cancelling is allowed only while BindState is exactly 3.
        /// </summary>
        private bool CanExecuteCancelSubmitBindingCode => BindState == 3;
        public void CancelSubmitBindingCode()
        {
            BindActionData eventArgs = new BindActionData
            {
                action = BindingCommand.CancelBindingCode,
                device = SerialNumber
            };
            SendBindData(eventArgs);
        }
        /// <summary>
        /// Example: in the IOTActivated state with massDepoly false, the user may leave; the same
        /// state in a mass-deployment instance disables the command.
        /// </summary>
        public bool CanLeaveManagement => BindState == DeviceBindState.IOTActivated && !massDepolyFlag;
        public void LeaveManagement()
        {
            bool? leaveResult = dialogInterface.ShowMessageDialog(Resource.string_leave_management,
            Resource.string_leave_management_message, MessageBoxButton.YesNo,
            Resource.string_confirmation, Resource.string_cancel, "Cancel");
            // Only an explicit true result sends the request; false or null sends nothing.
            if (leaveResult == true)
            {
                BindActionData eventArgs = new BindActionData
                {
                    action = BindingCommand.LeaveManagement,
                    device = SerialNumber
                };
                SendBindData(eventArgs);
            }
        }
        /// <summary>
        /// Accepting and rejecting an invitation both require BindState to be exactly 2.
        /// </summary>
        public bool CanReplyInvited => BindState == 2;
        public void ReplyInvitedApproval()
        {
            bool? approvalResult = dialogInterface.ShowMessageDialog(Resource.string_agree_invitation,
            Resource.string_agree_invitation_message, MessageBoxButton.YesNo,
            Resource.string_confirm_text, Resource.string_cancel, "Cancel");
            if (approvalResult == true)
            {
                // invite = 1 marks acceptance; RelayInvitedRejected sends the same action with 0.
                BindActionData eventArgs = new BindActionData()
                {
                    action = BindingCommand.BindingRespond,
                    invite = 1,
                    device = SerialNumber
                };
                SendBindData(eventArgs);
            }
        }
        /// <summary>
        /// The rejection is sent at once, without the confirmation dialog that acceptance uses.
        /// </summary>
        public void RelayInvitedRejected()
        {
            BindActionData eventArgs = new BindActionData()
            {
                action = BindingCommand.BindingRespond,
                invite = 0,
                device = SerialNumber
            };
            SendBindData(eventArgs);
        }

        /// <summary>
        /// Example: in the activated state, TaskLock false with ProfileLock true enables the
        /// command; with both locks false it stays disabled.
        /// </summary>
        public bool CanRequestUnlock => BindState == DeviceBindState.IOTActivated && (TaskLock || ProfileLock);
        public void RequestUnlock()
        {
            waitingFlag = true;

            DisplayConfigSetting config = DisplayConfigSetting.GetMonitorSetting(modelName, serialNumber);

            // Get timestamp and set into Repository.
            long unixTimestamp = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            config.RequestUnlockTimestamp = unixTimestamp;

            // The setting is saved before the dialog opens, so the timestamp is kept even if the
            // user then cancels.
            config.SaveMonitorModel();
            // The dialog is seeded from the freshly loaded setting, not from this view model's
            // lock properties.
            var savedTask = config.TaskLock;
            var savedOSDProfile = config.OSDProfileLock;

            var confirmResult = dialogInterface.ShowRequestUnlockDialog(savedTask, savedOSDProfile);

            // The dialog result is read by position: index 0 is the confirmation, index 1 the task
            // unlock choice and index 2 the OSD profile unlock choice; the last two are copied
            // into the model.
            if (confirmResult[0] == true)
            {
                RequestUnlockModel result = new RequestUnlockModel()
                {
                    SerialNumber = SerialNumber,
                    UnlockTask = confirmResult[1],
                    UnlcokOSDProfile = confirmResult[2],
                };

                // This model is published directly rather than through SendBindData, so the
                // network check is repeated here; with no network the user sees the same error
                // dialog and nothing is published.
                if (NetworkHelper.IsNetworkAvailable())
                {
                    messageCenter.Publish(this, result);
                }
                else
                {
                    dialogInterface.ShowMessageDialog(Resource.string_error,
                                   Resource.string_cloud_management_no_network,
                                   MessageBoxButton.OK,
                                   Resource.string_ok, "No", "Cancel");
                }

            }
        }

        /// <summary>
        /// Answering with Reject is offered only while BindState is exactly 4.
        /// </summary>
        public bool CanResponseReject => BindState == 4;
        public void ResponseReject()
        {
            BindActionData eventArgs = new BindActionData
            {
                action = BindingCommand.Reject,
                device = SerialNumber
            };

            SendBindData(eventArgs);
        }



        /// <summary>
        /// Shared send path for binding actions. With no network it shows the error dialog and
        /// drops the action, with no retry and no queueing.
        /// </summary>
        private void SendBindData(BindActionData data)
        {
            if (NetworkHelper.IsNetworkAvailable())
            {
                // Set Waiting Flag
                waitingFlag = true;
                messageCenter.Publish<BindActionData>(this, data);
            }
            else
            {
                dialogInterface.ShowMessageDialog(Resource.string_error,
                                   Resource.string_cloud_management_no_network,
                                   MessageBoxButton.OK,
                                   Resource.string_ok, "No", "Cancel");
            }
        }
        /// <summary>
        /// The body runs on the UI dispatcher through a blocking Invoke, because it may show a
        /// dialog.
        /// </summary>
        private void UpdateBindState(ProArtMessage<BindResultData> message)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Every incoming result is logged as indented JSON before the serial-number check,
                // so the log also holds results meant for other devices.
                logger.LogInformation("Update Bind State:\n{Message}", JsonConvert.SerializeObject(message.Message, Formatting.Indented));
                if (!message.Message.device.Equals(SerialNumber)) return;
                // Any handleCode other than 204 shows the result's own message as an error. Bind
                // state and the other properties are not changed here.
                if (message.Message.handleCode != 204)
                {
                    dialogInterface.ShowMessageDialog(Resource.string_error, message.Message.message, MessageBoxButton.OK, Resource.string_ok, "No", "Cancel");
                }
            });
        }
    }

}
