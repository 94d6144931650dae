using GooglePlayGames;

namespace BralaVik.SaveCloud
{
    /// <summary>
    /// Copies the local saves to the cloud save of the signed-in Play Games account after every
    /// local save; without a signed-in account there is nothing to copy to.
    /// </summary>
    public static class CloudSaveManager
    {
        /// <summary>
        /// Whether a newer cloud save is loaded over the local one when the account signs in.
        /// </summary>
        public static bool enableAutoloadCloud = true;

        public static void CreateNewSave()
        {
            if (GPServicesSaveLoad.Instance == null || !PlayGamesPlatform.Instance.IsAuthenticated())
                return;

            GPServicesSaveLoad.Instance.Save();
        }
    }
}
