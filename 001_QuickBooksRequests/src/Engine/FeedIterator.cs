using System.IO;
using System.Text;

namespace QuickBooksRequests {
    // A saved feed (mirorel:cache format="rss", rsbcache://local/disk/): RSS with the meta item's attributes on the
    // channel and one <item> per row, every value as <mirorel:attr name="...">value</mirorel:attr>.
    // B() gives the rows read by y, row 0 being the meta item.
    internal sealed class FeedIterator {
        // g: where the feed is (V: a file on disk); o: its format (P: rss)
        public static int V = 1;
        public static int P = 0;
        public int g = V;
        public int o = P;
        private string activeName;
        private string path;
        private LineItemList items = new LineItemList();

        public FeedIterator(string activeName, string path) {
            this.activeName = activeName;
            this.path = path;
        }
        public void y(RequestContext context) {
            items = new LineItemList();
            string file = NameMapper.R(context, activeName, path);
            if (!File.Exists(file)) {
                throw new FileReadException("mirorel:saved_feed", "The saved feed '" + path + "' does not exist.");
            }
            Pm parser = new Pm(items);
            parser.E(File.ReadAllText(file, Encoding.UTF8));
            parser.End();
        }
        public LineItemList B() {
            return items;
        }

        public static void B(RequestContext context, LineItemList items, string cacheFile) {
            StringBuilder xml = new StringBuilder();
            xml.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<rss version=\"2.0\" xmlns:mirorel=\"http://www.melmetro.com/ns?MirorelOps/v2/\">\n<channel>\n");
            for (int i = 0; i < items.U(); i++) {
                DataRow2 item = (DataRow2)items.J(i);
                if (i > 0) {
                    xml.Append("<item>\n");
                }
                LineItemList names = item.GetKeys();
                for (int n = 0; n < names.U(); n++) {
                    string name = (string)names.J(n);
                    LineItemList values = item.GetValues(name, false);
                    for (int v = 0; values != null && v < values.U(); v++) {
                        xml.Append("<mirorel:attr name=\"").Append(NameMapper.J(name)).Append("\">").Append(NameMapper.J((string)values.J(v))).Append("</mirorel:attr>\n");
                    }
                }
                if (i > 0) {
                    xml.Append("</item>\n");
                }
            }
            xml.Append("</channel>\n</rss>\n");
            string folder = Path.GetDirectoryName(Path.GetFullPath(cacheFile));
            Directory.CreateDirectory(folder);
            File.WriteAllText(cacheFile, xml.ToString(), Encoding.UTF8);
        }
    }
}
