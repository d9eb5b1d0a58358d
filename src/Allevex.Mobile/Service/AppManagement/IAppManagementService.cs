namespace Allevex.Mobile.Service.AppManagement
{
    public interface IAppManagementService
    {
        /// <summary>
        /// Method to minimize the app
        /// </summary>
        void MinimizeApp();
    }
}
