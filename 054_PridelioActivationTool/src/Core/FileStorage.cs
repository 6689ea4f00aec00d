/*
 * Implements IStorage as virtual pass-throughs to the static File methods, letting subclasses wrap
 * single operations. No folders are created, so writing into a missing folder throws as File does.
 */
using System.IO;

namespace Pridelio.ActivationTool.Core
{
    public class FileStorage : IStorage
    {
        public virtual void WriteAllBytes(string path, byte[] bytes)
        {
            File.WriteAllBytes(path, bytes);
        }

        public virtual void WriteAllText(string path, string contents)
        {
            File.WriteAllText(path, contents);
        }

        public virtual byte[] ReadAllBytes(string path)
        {
            return File.ReadAllBytes(path);
        }

        public virtual string ReadAllText(string path)
        {
            return File.ReadAllText(path);
        }

        public virtual bool Exists(string path)
        {
            return File.Exists(path);
        }

        public virtual void Delete(string path)
        {
            File.Delete(path);
        }
    }
}
