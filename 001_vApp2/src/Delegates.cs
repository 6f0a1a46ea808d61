namespace vApp2
{
    public delegate void delegateMngDidSuccess(clsCPlaneManager manager);
    public delegate void delegateMngDidFailure(clsCPlaneManager manager);
    public delegate void delegateMngDidCancel(clsCPlaneManager manager);
    public delegate void delegateMngDidEndSequence(clsCPlaneManager manager);

    public delegate void delegateDidFinishCPlane(clsVappConnectionController controller);
    public delegate void delegateFailed(clsVappConnectionController controller, EnumCPlaneManagerResult result);
    public delegate void delegateDidCancel(clsVappConnectionController controller);
    public delegate void delegateProgress(clsVappConnectionController controller, float progress);
    public delegate void delegateDidNetworkDisconnect(clsVappConnectionController controller);

    public delegate void delSotreDidFinish(clsVappLogStore store, EnumVappLogStoreResult result);
}
