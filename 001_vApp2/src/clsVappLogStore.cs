/*
 * Writes a string of content to a file as UTF-8, either appending or overwriting, and records the
 * outcome in result, resultCode and resultMessage. execute runs on the calling thread.
 * executeAsync runs it on a task and then passes the store and its result to logStoreDidFinish, if
 * one is set. Callers set filePath, content and append before either call.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace vApp2
{
    public class clsVappLogStoreDelegate
    {
        /// <summary>
        /// Called by executeAsync after execute returns; when it is left null, no callback runs.
        /// </summary>
        public delSotreDidFinish logStoreDidFinish;
    }

    public class clsVappLogStore: clsVappLogStoreDelegate
    {
        public String filePath;
        public string content = "";
        public bool append;

        private readonly object oLock = new object();


        public EnumVappLogStoreResult result;
        public int resultCode;
        public String resultMessage;

        public void execute() {

            try
            {
                // Empty or null content returns before result is touched, so the result fields
                // keep their earlier values.
                if (this.content == null || this.content.Length == 0)
                {
                    // nothing to do if no content.
                    return;
                }

                // Re confirmation a state in which file doesn't exist.
                if (!this.setupFile())
                {
                    result = EnumVappLogStoreResult.ErrorCreateDirectory;
                    return;
                }


                // Get the exclusive control about the output to the file.
                lock (this.oLock)
                {

                    // The using description ensures to destroy Dispose.
                    using (StreamWriter sw = new StreamWriter(this.filePath, append, Encoding.UTF8))
                    {
                        if (sw != null)
                        {

                            sw.Write(this.content);
                            sw.Close();

                        }
                    }
                }

                // Reached only after the write. Any exception from the path or the writer lands in
                // the catch, which stores its HResult and message.
                result = EnumVappLogStoreResult.Success;
                resultCode = 0;
                resultMessage = "";

            }
            catch (Exception e)
            {

                clsVappLog.VappLog("{0} Failed to open file:{1}", clsVappLog.__func(), this.filePath);
                result = EnumVappLogStoreResult.ErrorOnWriting;
                resultCode = e.HResult;
                resultMessage = e.Message;
            }
        }


        private bool setupFile() {

            // An existing file passes. Otherwise the folder part of the path must be a directory,
            // because the writer creates a missing file but not its folder.
            if (File.Exists(this.filePath) == false) {

                string strDirectory = Path.GetDirectoryName(this.filePath);

                clsVappLog.VappLog("{0} Directory path:{1}", clsVappLog.__func(), strDirectory);

                if(!clsVappUtils.IsDirectory(strDirectory)){
                    clsVappLog.VappLog("{0} Invalid path(directory path is file):{1}", clsVappLog.__func(), this.filePath);
                    return false;
                }

            }
            
            return true;
        }

        public void executeAsync() {
            clsVappLogStore store = this;

            // The callback runs on the task's thread, not on the caller's.
            Task.Factory.StartNew(() =>
            {

                store.execute();

                if (store.logStoreDidFinish != null) {
                    store.logStoreDidFinish(store, result);
                }
            });
        }
    }
}
