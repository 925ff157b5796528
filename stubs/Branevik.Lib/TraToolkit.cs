// STAND-IN for the report program (a host that cannot run here) and its toolkit. It holds one open
// report, loaded from the XML report file that the environment variable SERVICE_MAPPING_REPORT
// names, and writes every change back to that file. Paths in the report are relative to its folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;

namespace Branevik.Lib.Tra.TraOleNet
{
    /// <summary>
    /// The report program's configuration; its private folder lies beside the report.
    /// </summary>
    public class TraConfig
    {
        public TraConfig(string privateDir)
        {
            Directory.CreateDirectory(privateDir);
            PrivateDir = privateDir;
        }

        public string PrivateDir { get; private set; }
    }

    public class TraToolkit
    {
        private readonly string reportPath;
        private readonly XDocument report;
        private readonly Mutex mutex;

        public TraToolkit()
            : this(Environment.GetEnvironmentVariable("SERVICE_MAPPING_REPORT"))
        {
        }

        public TraToolkit(string reportPath)
        {
            if (string.IsNullOrEmpty(reportPath) || !File.Exists(reportPath))
                throw new FileNotFoundException("No open report: set SERVICE_MAPPING_REPORT to a report file.", reportPath);
            this.reportPath = Path.GetFullPath(reportPath);
            this.report = XDocument.Load(this.reportPath);
            this.mutex = new Mutex(false);
            this.Config = new TraConfig(Path.Combine(Path.GetDirectoryName(this.reportPath), "private"));
        }

        public TraConfig Config { get; private set; }

        private XElement Root { get { return report.Root; } }

        public void WaitMutex() { mutex.WaitOne(); }

        public void ReleaseMutex() { mutex.ReleaseMutex(); }

        private void Save() { report.Save(reportPath); }

        private string FullPath(string path)
        {
            return string.IsNullOrEmpty(path) ? "" : Path.Combine(Path.GetDirectoryName(reportPath), path);
        }

        private static XElement Child(XElement parent, string name, string idName, string id)
        {
            XElement child = parent.Elements(name).FirstOrDefault(e => (string)e.Attribute(idName) == id);
            if (child == null)
            {
                child = new XElement(name, new XAttribute(idName, id));
                parent.Add(child);
            }
            return child;
        }

        public string GetMajorForm() { return (string)Root.Attribute("majorForm") ?? ""; }

        public string GetReportType() { return (string)Root.Attribute("reportType") ?? ""; }

        public string GetCellText(string formId, string cellId)
        {
            XElement form = Root.Elements("form").FirstOrDefault(e => (string)e.Attribute("id") == formId);
            XElement cell = form == null ? null : form.Elements("cell").FirstOrDefault(e => (string)e.Attribute("id") == cellId);
            return cell == null ? "" : cell.Value;
        }

        public void SetCellText(string formId, string cellId, string text)
        {
            Child(Child(Root, "form", "id", formId), "cell", "id", cellId).Value = text ?? "";
            Save();
        }

        private XElement Image(string imageId)
        {
            return Root.Elements("image").FirstOrDefault(e => string.Equals((string)e.Attribute("id"), imageId, StringComparison.OrdinalIgnoreCase));
        }

        public bool HasImageId(string imageId) { return Image(imageId) != null; }

        /// <summary>
        /// The path of the image's file, or an empty string when the image holds none.
        /// </summary>
        public string GetImage(string imageId)
        {
            XElement image = Image(imageId);
            return image == null ? "" : FullPath((string)image.Attribute("file"));
        }

        public void SetImage(string imageId, string filePath)
        {
            Child(Root, "image", "id", imageId).SetAttributeValue("file", filePath ?? "");
            Save();
        }

        public void WriteAttachment(string imageId, byte[] data)
        {
            Child(Root, "image", "id", imageId).SetElementValue("attachment", Convert.ToBase64String(data));
            Save();
        }

        public bool TryReadAttachment(string imageId, out byte[] data)
        {
            XElement image = Image(imageId);
            XElement attachment = image == null ? null : image.Element("attachment");
            data = attachment == null ? null : Convert.FromBase64String(attachment.Value);
            return data != null;
        }

        public void ClearAttachment(string imageId)
        {
            XElement image = Image(imageId);
            if (image != null && image.Element("attachment") != null)
            {
                image.Element("attachment").Remove();
                Save();
            }
        }

        private IEnumerable<XElement> Comps()
        {
            return Root.Elements("comp");
        }

        private static TraComparableType TypeOf(XElement comp)
        {
            return (TraComparableType)Enum.Parse(typeof(TraComparableType), (string)comp.Attribute("type"));
        }

        /// <summary>
        /// The subject, then each kind of comparable the report holds.
        /// </summary>
        public IEnumerable<TraComparableType> GetExistingTraComparableTypes()
        {
            return new[] { TraComparableType.SubjectPropertyType }.Concat(Comps().Select(TypeOf)).Distinct().ToList();
        }

        public IEnumerable<int> GetTraComparableTypeIndices(TraComparableType type)
        {
            return Comps().Where(c => TypeOf(c) == type).Select(c => (int)c.Attribute("index")).OrderBy(i => i).ToList();
        }

        private XElement Comp(TraComparableType type, int index)
        {
            XElement comp = Comps().FirstOrDefault(c => TypeOf(c) == type && (int)c.Attribute("index") == index);
            if (comp == null)
            {
                comp = new XElement("comp", new XAttribute("type", type), new XAttribute("index", index));
                Root.Add(comp);
            }
            return comp;
        }

        public string GetCompGridData(TraComparableType type, int index, TraCompGridItem item)
        {
            XElement comp = Comps().FirstOrDefault(c => TypeOf(c) == type && (int)c.Attribute("index") == index);
            XElement value = comp == null ? null : comp.Elements("item").FirstOrDefault(e => (string)e.Attribute("id") == item.ToString());
            return value == null ? "" : value.Value;
        }

        public void SetCompGridData(TraComparableType type, int index, TraCompGridItem item, string value)
        {
            Child(Comp(type, index), "item", "id", item.ToString()).Value = value ?? "";
            Save();
        }

        /// <summary>
        /// The path of the front-view photo; the subject's is the report's "subjectFrontView".
        /// </summary>
        public string GetCompFrontViewImage(TraComparableType type, int index)
        {
            if (type == TraComparableType.SubjectPropertyType)
                return FullPath((string)Root.Attribute("subjectFrontView"));
            XElement comp = Comps().FirstOrDefault(c => TypeOf(c) == type && (int)c.Attribute("index") == index);
            return comp == null ? "" : FullPath((string)comp.Attribute("frontView"));
        }

        internal XElement Geocode(string street, bool create)
        {
            XElement geocode = Root.Elements("geocode").FirstOrDefault(e => string.Equals((string)e.Attribute("street"), street, StringComparison.OrdinalIgnoreCase));
            if (geocode == null && create)
            {
                geocode = new XElement("geocode", new XAttribute("street", street));
                Root.Add(geocode);
            }
            return geocode;
        }

        internal void SaveReport() { Save(); }
    }
}
