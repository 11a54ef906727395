using Xunit;

public class DCryptTests
{
	// The battle-resume file is written and read back with this key (PlayData).
	const string ResumeKey = "KEY_PLACEHOLDER_";

	[Fact]
	public void ResumeFileTextSurvivesEncryptAndDecrypt()
	{
		string text = "{\"stage\":12,\"turn\":3,\"name\":\"ダイバー\"}";

		string crypt = DCrypt.Encrypt(text, ResumeKey);

		// Zero padding: the reader trims the '\0's that follow the text, as PlayData.Resume does.
		string plain = DCrypt.Decrypt(crypt, ResumeKey);
		Assert.NotEqual(text, crypt);
		Assert.Equal(text, plain.TrimEnd('\0'));
	}
}
