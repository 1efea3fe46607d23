namespace RennoNo
{
    #region STATUS STRINGS
    /// <summary>
    /// These are the status strings the server sends; the values are compared exactly.
    /// </summary>
    public static class PaymentStatuses
    {
        /// <summary>
        /// Payment was cancelled by user. 
        /// Please note that this status will be returned only 
        /// if your mobiles operator or one we use in the flow supports this functionality.
        /// .</summary>
        public static string cancelled => "cancelled";

        /// <summary>
        /// Payment has not been processed yet. Payment may still succeed or fail. Usually happens when SMS delivery does not happen immediately.
        /// </summary>
        public static string pending => "pending";

        /// <summary>
        /// Payment failed for some reason (wrong pin number for example). 
        /// Further details may be given using the failure_message - string associated with a failure. 
        /// Additional details may also be passed along using the failure_code.
        /// </summary>
        public static string failed => "failed";

        /// <summary>
        /// Payment has been successfully processed.
        /// </summary>
        public static string ok => "ok";
    }
    #endregion
}
