/*
 * Names the message encryption choices: no encryption or AES.
 */
namespace Talbevia.Networking
{
	public enum Encryptors
	{
		None,
		AES
	}
}
