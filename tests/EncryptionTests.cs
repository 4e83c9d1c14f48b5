/*
 * Round-trips a three-line XML file through Encryption in a fresh temporary folder: the encrypted
 * copy must not show the text, reading it must give the plain lines, and decrypting it to a file
 * must give the same text once trailing line breaks are cut.
 */
using System.IO;
using Xunit;

public class EncryptionTests
{
    [Fact]
    public void EncryptedFileReadsBackAsThePlainText()
    {
        string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        string plain = Path.Combine(dir, "plain.xml"), encrypted = Path.Combine(dir, "config.xml"), back = Path.Combine(dir, "back.xml");
        File.WriteAllText(plain, "<Config>\n  <Branch>0</Branch>\n</Config>");

        Assert.True(Encryption.CreateEncryptedFile(plain, encrypted));
        Assert.DoesNotContain("Branch", File.ReadAllText(encrypted));
        Assert.Equal(new[] { "<Config>", "  <Branch>0</Branch>", "</Config>" }, Encryption.ReadEncryptedFile(encrypted));
        Assert.True(Encryption.CreateUnencryptedFile(back, encrypted));
        Assert.Equal(File.ReadAllText(plain), File.ReadAllText(back).TrimEnd('\r', '\n'));
    }
}
