// Stand-in for the Cognito sign-in service and its client libraries (AWSSDK.CognitoIdentityProvider,
// AWSSDK.CognitoIdentity, Amazon.Extensions.CognitoAuthentication; none is served here). Only the members
// MainWindow calls. Users come from a small JSON file, named by the setting CENTURION_COGNITO_USERS
// (default: cognito-users.json beside the program):
//   { "admin": { "password": "...", "newPasswordRequired": false } }
// A wrong name or password is refused with NotAuthorizedException; a user marked newPasswordRequired is
// asked for a new password, which is stored back into the file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using Amazon;
using Amazon.CognitoIdentityProvider;
using Amazon.CognitoIdentityProvider.Model;
using Amazon.Runtime;

namespace Amazon.CognitoIdentityProvider
{
    /// <summary>
    /// Credentials and region are ignored, and no call leaves the machine; the real client sends
    /// its requests to the Cognito service in that region.
    /// </summary>
    public class AmazonCognitoIdentityProviderClient
    {
        public AmazonCognitoIdentityProviderClient(AWSCredentials credentials, RegionEndpoint region) { }
    }

    public static class ChallengeNameType
    {
        public const string NEW_PASSWORD_REQUIRED = "NEW_PASSWORD_REQUIRED";
    }
}

namespace Amazon.CognitoIdentityProvider.Model
{
    public class NotAuthorizedException : Exception
    {
        public NotAuthorizedException(string message) : base(message) { }
    }

    public class AuthenticationResultType
    {
        public string IdToken { get; set; }
    }
}

namespace Amazon.Extensions.CognitoAuthentication
{
    public class InitiateSrpAuthRequest
    {
        public string Password { get; set; }
    }

    public class RespondToNewPasswordRequiredRequest
    {
        public string SessionID { get; set; }
        public string NewPassword { get; set; }
    }

    public class AuthFlowResponse
    {
        public string ChallengeName { get; set; }
        public string SessionID { get; set; }
        public AuthenticationResultType AuthenticationResult { get; set; }
    }

    public class CognitoUserPool
    {
        public string PoolID { get; }

        public CognitoUserPool(string poolId, string clientId, AmazonCognitoIdentityProviderClient provider)
        {
            PoolID = poolId;
        }

        public CognitoUser GetUser(string userId) { return new CognitoUser(userId); }
    }

    public class CognitoUser
    {
        private class StoredUser
        {
            public string password { get; set; }
            public bool newPasswordRequired { get; set; }
        }

        private static readonly object fileLock = new object();
        private readonly string userId;
        private string sessionId;

        public CognitoUser(string userId) { this.userId = userId; }

        private static string UsersFile =>
            Environment.GetEnvironmentVariable("CENTURION_COGNITO_USERS")
            ?? Path.Combine(AppContext.BaseDirectory, "cognito-users.json");

        private static Dictionary<string, StoredUser> ReadUsers() =>
            JsonSerializer.Deserialize<Dictionary<string, StoredUser>>(File.ReadAllText(UsersFile));

        public Task<AuthFlowResponse> StartWithSrpAuthAsync(InitiateSrpAuthRequest request)
        {
            return Task.Run(() =>
            {
                StoredUser user;
                lock (fileLock)
                {
                    // The plain password is compared with the one in the users file, and a missing
                    // user counts as a wrong password; the real method runs the SRP exchange with
                    // the service and never sends the password itself.
                    if (!ReadUsers().TryGetValue(userId ?? "", out user) || user.password != request.Password)
                        throw new NotAuthorizedException("Incorrect username or password.");
                }
                if (user.newPasswordRequired)
                {
                    sessionId = Guid.NewGuid().ToString();
                    return new AuthFlowResponse { ChallengeName = ChallengeNameType.NEW_PASSWORD_REQUIRED, SessionID = sessionId };
                }
                // The IdToken is a random GUID; the real service returns a signed JWT.
                return new AuthFlowResponse { AuthenticationResult = new AuthenticationResultType { IdToken = Guid.NewGuid().ToString() } };
            });
        }

        public Task<AuthFlowResponse> RespondToNewPasswordRequiredAsync(RespondToNewPasswordRequiredRequest request)
        {
            return Task.Run(() =>
            {
                if (sessionId == null || request.SessionID != sessionId)
                    throw new NotAuthorizedException("Invalid session for the user.");
                lock (fileLock)
                {
                    Dictionary<string, StoredUser> users = ReadUsers();
                    users[userId] = new StoredUser { password = request.NewPassword, newPasswordRequired = false };
                    File.WriteAllText(UsersFile, JsonSerializer.Serialize(users, new JsonSerializerOptions { WriteIndented = true }));
                }
                sessionId = null;
                return new AuthFlowResponse { AuthenticationResult = new AuthenticationResultType { IdToken = Guid.NewGuid().ToString() } };
            });
        }
    }
}

namespace Amazon.CognitoIdentity
{
    /// <summary>Credentials for the DynamoDB client after sign-in; the local DynamoDB server takes any key.</summary>
    public class CognitoAWSCredentials : AWSCredentials
    {
        private readonly string identityPoolId;
        private string idToken = "";

        public CognitoAWSCredentials(string identityPoolId, RegionEndpoint region) { this.identityPoolId = identityPoolId; }

        public void AddLogin(string providerName, string token) { idToken = token; }

        /// <summary>
        /// The pool id and the token become the access key and the secret key; the real class
        /// trades the login token for temporary AWS credentials from the identity pool.
        /// </summary>
        public override ImmutableCredentials GetCredentials() => new ImmutableCredentials(identityPoolId, idToken, null);
    }
}
