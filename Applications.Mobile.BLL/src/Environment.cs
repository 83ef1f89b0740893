namespace Applications.Mobile.BLL
{
    /// <summary>
    /// The service's address; APP_DOMAIN points it elsewhere.
    /// </summary>
    public static class Environment
    {
        public static string Domain => System.Environment.GetEnvironmentVariable("APP_DOMAIN") ?? "https://www.app-service.example";
    }
}
