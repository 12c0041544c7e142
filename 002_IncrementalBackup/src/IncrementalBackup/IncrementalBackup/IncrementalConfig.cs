/*
 * Configuration whose Parse only delegates to ConfigBase.Parse, adding no settings.
 */
using System.Xml;
using GaldaVia.DalreNo.Backup;

namespace GaldaVia.IncrementalBackup {
    public class IncrementalConfig : ConfigBase {
        protected override void Parse(XmlNode configNode) {
            base.Parse(configNode);
        }
    }
}
