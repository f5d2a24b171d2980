/*
 * What the migration API returns for the signed-in user. App.UpdateClientUser copies each part
 * into the session and the settings.
 */
using System.Collections.Generic;
using SelrazoClient.Services;

namespace SelrazoClient.Models
{
    public class UserAndSettings
    {
        public ClientUser ClientUser { get; set; }
        public List<string> FeatureFlags { get; set; }
        public Dictionary<string, string> ApiSettings { get; set; }
        public SelrazoClientSettingsApi MigrationApiSettings { get; set; }
    }
}
