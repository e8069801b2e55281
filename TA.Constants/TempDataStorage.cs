namespace TA.Constants
{
    public static class TempDataStorage
    {
        /// <summary>
        /// Keys of the values the agent keeps in its temporary data storage.
        /// </summary>
        public static class Keys
        {
            public const string AfterStartMnArguments = "AfterStartMnArguments";

            public const string LastAgentStartup = "LastAgentStartup";
        }
    }
}
