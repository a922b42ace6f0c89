/*
 * Runs the PowerShell Get-AuthenticodeSignature command for one file in a new runspace. It returns
 * true only when the first result is a Signature with Valid status and a signer certificate
 * subject containing a fixed publisher name and organization. Any exception, including an empty
 * result list at psObjects[0], is logged and reported as false.
 */
using Microsoft.Extensions.Logging;
using System.Management.Automation.Runspaces;
using System.Management.Automation;

namespace ZenviVel.Utilities;

public static class FileSignedHelper
{
    public static bool IsAlreadySigned(string file, ILogger? logger = null)
    {
        try
        {
            var initial = InitialSessionState.CreateDefault();
            var runspace = RunspaceFactory.CreateRunspace(initial);
            runspace.Open();
            var pipeline = runspace.CreatePipeline();
            var command = new Command("Get-AuthenticodeSignature");
            command.Parameters.Add("LiteralPath", file);
            pipeline.Commands.Add(command);
            var psObjects = pipeline.Invoke();
            runspace.Close();
            // An unsigned file still yields a Signature object, but its Status is not Valid, so
            // the method reaches the final false.
            var sign = psObjects[0].BaseObject as Signature;
            if (sign is not null)
            {
                if (sign.Status == SignatureStatus.Valid)
                {
                    if (sign.SignerCertificate.Subject.Contains(@"CN=ObroDor Computer Inc, O=ObroDor Computer Inc"))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        catch (Exception ex)
        {
            logger?.LogError("Error when trying to check if file is signed: " + file + " --> " + ex.Message);
            return false;
        }
    }
}
