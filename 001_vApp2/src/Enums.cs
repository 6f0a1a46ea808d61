namespace vApp2
{
    /// <summary>
    /// Outcome of a whole C-Plane run and VPN connect, as reported to the connection window.
    /// </summary>
    public enum EnumCPlaneManagerResult
    {
        Success,
        ConnectionFailure,
        Timeout,
        UserForbidden,
        UserAuthFailure,
        UserNotFound,
        ServerIsBusy,
        VpnConnectFailure,
        VpnSecurityFailure
    }

    /// <summary>
    /// Outcome of reading one C-Plane response.
    /// </summary>
    public enum EnumCPlaneResult
    {
        Success,
        NoData,
        Failure
    }

    public enum EnumCPlaneStatus
    {
        Success,
        Failure
    }

    public enum EnumVappCPlaneVNCType
    {
        Windows
    }

    public enum EnumVappAgreementType
    {
        License,
        Privacy
    }

    public enum EnumVappLogStoreResult
    {
        Success,
        ErrorCreateDirectory,
        ErrorOnWriting
    }
}
