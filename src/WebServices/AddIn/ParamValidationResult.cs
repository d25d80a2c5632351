namespace WebServices.AddIn
{
    /// <summary>
    /// Result of a parameter validation
    /// used when calling user-defined scripts
    /// </summary>
    public struct ParamValidationResult
    {
        /// <summary>
        /// Message explains a failed validation to the user.
        /// </summary>
        public bool Valid;
        public string Message;
    }
}
