using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using DRM;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

public class ContentPackageTests
{
    [Fact]
    public void APackageCarriesTheTitleKeywordOfItsLessons()
    {
        string root = Path.Combine(Path.GetTempPath(), "licensing-drm-" + Guid.NewGuid().ToString("N"));
        DirectoryInfo title = Directory.CreateDirectory(Path.Combine(root, "Title1"));
        using (ZipOutputStream zip = new ZipOutputStream(File.Create(Path.Combine(title.FullName, "lesson.mff"))))
        {
            zip.PutNextEntry(new ZipEntry("lesson.mfx"));
            byte[] mfx = System.Text.Encoding.UTF8.GetBytes("<definitions><title>One</title></definitions>");
            zip.Write(mfx, 0, mfx.Length);
        }

        PackageCreator creator = new PackageCreator();
        PackageCreator.CreateProgressArgs created = null;
        PackageCreator.ExtractProgressArgs extracted = null;
        ManualResetEvent done = new ManualResetEvent(false);
        creator.CreateProgressed += args => { if (args.IsCompleted || args.IsAborted) { created = args; done.Set(); } };
        creator.ExtractProgressed += args => { if (args.IsCompleted) { extracted = args; done.Set(); } };

        creator.CreatePackageAsync(new List<DirectoryInfo> { title }, Directory.CreateDirectory(Path.Combine(root, "out")).FullName + Path.DirectorySeparatorChar + "pack", null);
        Assert.True(done.WaitOne(15000), "package not created");
        Assert.Null(created.Exception);
        string keyword = created.TitleKeywordCollection["Title1"];
        Assert.Equal("Title1 = " + keyword, File.ReadAllText(created.FullInfoPath).Trim());

        done.Reset();
        creator.ExtractPackageAsync(created.FullFilePath, Path.Combine(root, "in"));
        Assert.True(done.WaitOne(15000), "package not extracted");
        Assert.Null(extracted.Exception);
        Assert.Equal(keyword, extracted.TitleKeywordCollection["Title1"]);
        Assert.Equal(keyword, MffHelper.ReadKeyword(Path.Combine(root, "in", "Title1", "lesson.mff")));
        Directory.Delete(root, true);
    }

    static DirectoryInfo Title(string root, params string[] entries)
    {
        DirectoryInfo title = Directory.CreateDirectory(Path.Combine(root, "Title1"));
        using (ZipOutputStream zip = new ZipOutputStream(File.Create(Path.Combine(title.FullName, "lesson.mff"))))
            foreach (string name in entries)
            {
                zip.PutNextEntry(new ZipEntry(name));
                byte[] data = System.Text.Encoding.UTF8.GetBytes("<definitions><title>One</title></definitions>");
                zip.Write(data, 0, data.Length);
            }
        return title;
    }

    [Fact]
    public void LessonsWithNestedFoldersArePacked()
    {
        string root = Path.Combine(Path.GetTempPath(), "licensing-drm-" + Guid.NewGuid().ToString("N"));
        DirectoryInfo title = Title(root, "lesson.mfx", "media/audio/take.wav");
        PackageCreator creator = new PackageCreator();
        PackageCreator.CreateProgressArgs created = null;
        ManualResetEvent done = new ManualResetEvent(false);
        creator.CreateProgressed += args => { if (args.IsCompleted || args.IsAborted) { created = args; done.Set(); } };

        creator.CreatePackageAsync(new List<DirectoryInfo> { title }, Directory.CreateDirectory(Path.Combine(root, "out")).FullName + Path.DirectorySeparatorChar + "pack", null);
        Assert.True(done.WaitOne(15000), "package not created");
        Assert.Null(created.Exception);
        Assert.True(File.Exists(created.FullFilePath), created.FullFilePath);
        Directory.Delete(root, true);
    }

    [Fact]
    public void StoppingAtTheFirstProgressAbortsThePackaging()
    {
        string root = Path.Combine(Path.GetTempPath(), "licensing-drm-" + Guid.NewGuid().ToString("N"));
        DirectoryInfo title = Title(root, "lesson.mfx");
        PackageCreator creator = new PackageCreator();
        PackageCreator.CreateProgressArgs aborted = null;
        ManualResetEvent done = new ManualResetEvent(false);
        bool first = true;
        creator.CreateProgressed += args => { if (first) { first = false; args.IsAborted = true; } else if (args.IsAborted) { aborted = args; done.Set(); } };

        string package = Directory.CreateDirectory(Path.Combine(root, "out")).FullName + Path.DirectorySeparatorChar + "pack";
        creator.CreatePackageAsync(new List<DirectoryInfo> { title }, package, null);
        Assert.True(done.WaitOne(15000), "packaging not aborted");
        Assert.NotNull(aborted.Exception);
        Assert.False(File.Exists(aborted.FullFilePath));
        Directory.Delete(root, true);
    }

    [Fact]
    public void NoLicenceGivesNoContentKeys()
    {
        Assert.Null(DRM.LicenseHelper.GetContentKeys(new[] { EvbeVel.ProductCodes.CONTENT_TUTOR }));
        Assert.Null(DRM.LicenseHelper.GetLicenses(new[] { EvbeVel.ProductCodes.CONTENT_TUTOR }));
    }
}
