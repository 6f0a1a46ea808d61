/*
 * Reads the F8 response from the stream. Null or empty text marks the shared context as failed and
 * returns NoData; any other text returns Success.
 */
namespace vApp2
{
    class clsVappCPlaneF8ResponseReader: clsVappCPlaneResponseReader
    {
        public EnumCPlaneResult execute() {

            clsVappCPlaneContext context = this.cplaneContext;
            string streamStr = this.readResponseFromStream();

            if (streamStr == null || streamStr == "")
            {
                context.status = EnumCPlaneStatus.Failure;
                return EnumCPlaneResult.NoData;
            }
            return EnumCPlaneResult.Success;
        }
    }
}
