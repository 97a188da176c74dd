namespace Normevio
{
    /// <summary>
    /// OPOS system object constants
    /// </summary>
    public class OPOSBridgeConst
    {
        /// <summary>
        /// every member is a const and is read through the class name, so an instance carries no
        /// state; so_description_fmt needs one argument for {0}, e.g. "Printer" gives "POSfor.Net
        /// Bridge to: Printer"
        /// </summary>
        public OPOSBridgeConst() { }

        /// <summary>
        /// system object name
        /// </summary>
        public const string so_name = "OPOS Bridge";
        
        /// <summary>
        /// system object description 
        /// </summary>
        public const string so_description_fmt = "POSfor.Net Bridge to: {0}";
        
        /// <summary>
        /// system object type 
        /// </summary>
        public const string default_device_name = "opos_bridge";

        // Generic device properties

        /// <summary>
        /// this one never should be visible to the user because
        /// it is filled runtime when creation "normevio_opos_bridge.Microsoft OPOS Fiscal Printer Simulator"
        /// </summary>
        public const string device_property_description = "Description";
    }
}
