namespace DorvaTra.Data
{
    public class Reminder
    {
        /// <summary>
        /// Reminder data kept in the settings (MyData.RemData).
        /// </summary>
        public class Data
        {
        }
    }
}
