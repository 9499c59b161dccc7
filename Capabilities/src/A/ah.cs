namespace A
{
    /// <summary>
    /// The result of a licence check.
    /// </summary>
    internal enum ah
    {
        LICENSE_VALID,
        MACHINE_CODE_NOT_SET,
        LICENSE_CORRUPT,
        PRODUCT_CODE_INCORRECT,
        MACHINE_CODE_WAS_CHANGED,
        LICENSE_INVALID_OR_EXPIRED,
        BAD_COMMUNICATION,
        COMM_ERROR
    }
}
