// Stand-in for the document server: its records, held in memory and seeded from data.json.
using Newtonsoft.Json.Linq;

namespace DocServer
{
    public class Store
    {
        private readonly JObject data;
        private int lastId;

        private Store(JObject data, string filesFolder)
        {
            this.data = data;
            FilesFolder = filesFolder;
            Directory.CreateDirectory(filesFolder);
        }

        /// <summary>
        /// The records of dataFile; the files of the folder "files" beside it (templates, frames, the seeded drawings and PDFs)
        /// are put into filesFolder where it has none of that name yet.
        /// </summary>
        public static Store Load(string dataFile, string filesFolder)
        {
            Store store = new Store(JObject.Parse(File.ReadAllText(dataFile)), filesFolder);
            string seed = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(dataFile)), "files");
            if (Directory.Exists(seed))
            {
                foreach (string file in Directory.GetFiles(seed, "*", SearchOption.AllDirectories))
                {
                    string target = Path.Combine(filesFolder, Path.GetRelativePath(seed, file));
                    if (!File.Exists(target))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        File.Copy(file, target);
                    }
                }
            }
            return store;
        }

        /// <summary>Folder of the uploaded files.</summary>
        public string FilesFolder { get; private set; }

        /// <summary>Issued tokens and the user each belongs to.</summary>
        public Dictionary<string, JObject> Tokens { get; } = new Dictionary<string, JObject>();

        public string Setting(string name)
        {
            return (string)data[name];
        }

        /// <summary>The records of one kind; created empty on first use.</summary>
        public JArray Table(string name)
        {
            if (!(data[name] is JArray table))
            {
                table = new JArray();
                data[name] = table;
            }
            return table;
        }

        /// <summary>Records whose fields equal the given values; null or "" values match anything.</summary>
        public IEnumerable<JObject> Find(string table, params (string field, string value)[] filters)
        {
            return Table(table).OfType<JObject>().Where(r => filters.All(f => string.IsNullOrEmpty(f.value) || (string)r[f.field] == f.value));
        }

        public string NewId()
        {
            return "ID" + Interlocked.Increment(ref lastId).ToString("D6") + Guid.NewGuid().ToString("N").Substring(0, 8);
        }
    }
}
