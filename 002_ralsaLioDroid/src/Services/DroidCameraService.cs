/*
 * Reports camera availability through the Media plugin and checks or requests the camera runtime
 * permission through Xamarin.Essentials.
 */
using ralsaLio.Services;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using Xamarin.Essentials;

namespace ralsaLio.Droid.Services
{
    public class DroidCameraService : ICameraService
    {
        public System.Threading.Tasks.Task Initialize()
         => Plugin.Media.CrossMedia.Current.Initialize();

        public bool IsCameraAvailable => Plugin.Media.CrossMedia.Current.IsCameraAvailable;
        /// <summary>
        /// Only Granted counts; Denied, Restricted and Unknown all give false.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> IsCameraPermissionGranted() => (await Permissions.CheckStatusAsync<Permissions.Camera>()) == PermissionStatus.Granted;
    
        
        public async System.Threading.Tasks.Task<bool> RequestCameraPermission()
        {
            try
            {
                return (await Permissions.RequestAsync<Permissions.Camera>()) == PermissionStatus.Granted;      
            }
            catch (Exception ex)
            {
                // Any failure while asking is logged and reported as not granted.
                ExceptionService.LogException(ex);
                return false;
            }
        }
    }
}
