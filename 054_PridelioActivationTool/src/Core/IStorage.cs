namespace Pridelio.ActivationTool.Core
{
    public interface IStorage
    {
        void WriteAllBytes(string path, byte[] bytes);
        void WriteAllText(string path, string contents);
        byte[] ReadAllBytes(string path);
        string ReadAllText(string path);
        bool Exists(string path);
        void Delete(string path);
    }
}
