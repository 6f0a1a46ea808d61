/*
 * Handles every other response kind. The context status is set to Failure before reading, and the
 * result is NoData when there is no stream text, otherwise Failure.
 */
using System;

namespace vApp2
{
    class clsVappCPlaneOtherResponseReader: clsVappCPlaneResponseReader
    {
        public EnumCPlaneResult execute() {

            this.cplaneContext.status = EnumCPlaneStatus.Failure;
            String streamStr = this.readResponseFromStream();
            if (streamStr == null) { 
                return EnumCPlaneResult.NoData;
            }
            return EnumCPlaneResult.Failure;
        }
    }
}
