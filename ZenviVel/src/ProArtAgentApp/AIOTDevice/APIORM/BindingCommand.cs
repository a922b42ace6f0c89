namespace ZenviVel.ProArtAgentApp.AIOTDevice.APIORM
{
    /// <summary>
    /// Values of BindActionData.action; 0 is left unused, so an unset action is no command.
    /// </summary>
    public static class BindingCommand
    {
        /// <summary>
        /// Applies to join a management account with its binding code.
        /// </summary>
        public const int SubmitBindingCode = 1;
        /// <summary>
        /// Withdraws a binding-code application that is still waiting for approval.
        /// </summary>
        public const int CancelBindingCode = 2;
        public const int LeaveManagement = 3;
        /// <summary>
        /// Answers an invitation: invite 1 accepts, 0 rejects.
        /// </summary>
        public const int BindingRespond = 4;
        /// <summary>
        /// Acknowledges that an application was rejected.
        /// </summary>
        public const int Reject = 5;
    }
}
