/*
 * Digest algorithm names; EPKeyExternalSignature passes SM3 or SHA1 by ToString.
 */
namespace PdfUtil
{
    public enum HashAlgorithm
    {
        SHA1, SHA256, SHA384, SHA512, SM3
    }
}
