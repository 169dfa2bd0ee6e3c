/*
 * Wraps a Visual Studio service provider. GeneratorServiceProvider passes every QueryService call
 * straight to the wrapped provider, and it also carries project, project-item id and projects
 * values that callers set. GeneratorServiceProvider2005 adds IVsBrowseObject, answering
 * GetProjectItem from the stored Projects and ProjItemId values, so ProjItemId should be set
 * before that call is made.
 */
using System;
using Microsoft.VisualStudio.OLE.Interop;
using IVSServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;
using Microsoft.VisualStudio.Shell.Interop;

namespace BranoMex.Prirara.VisualStudio.Utilities
{
  public partial class GeneratorServiceProvider2005 : App.Levels.GeneratorServiceProvider, IVsBrowseObject
  {
    #region IVsBrowseObject Members

    /// <summary>
    /// Projects is cast to IVsHierarchy, so a non-null value that does not implement it throws
    /// InvalidCastException; otherwise the method returns 0 (S_OK).
    /// </summary>
    public int GetProjectItem(out IVsHierarchy phier, out uint pitemid)
    {
      phier = (IVsHierarchy)Projects;
      pitemid = ProjItemId;
      return 0;
    }

    #endregion

    #region Construction
    public GeneratorServiceProvider2005(IVSServiceProvider serviceProvider, object projects) :
    base(serviceProvider, projects)
    {
    }
    #endregion
  }
}

namespace App.Levels
{
    public class GeneratorServiceProvider : IVSServiceProvider
    {
        /// <summary>
        /// The provider that receives every forwarded service request.
        /// </summary>
        private IVSServiceProvider mvsSP;
        /// <summary>
        /// Not set by the constructor; only the Project property writes it.
        /// </summary>
        private object mProject;
        /// <summary>
        /// Stays 0 until ProjItemId is set.
        /// </summary>
        private uint mProjItemId;
        private object mProjects;

        #region Construction
        public GeneratorServiceProvider(
            IVSServiceProvider serviceProvider,
            object projects)
        {
            mProjects = projects;
            
            mvsSP = serviceProvider;
        }
        #endregion

        #region IVSServiceProvider Members

        /// <summary>
        /// Returns the wrapped provider's HRESULT and interface pointer as they come back;
        /// exceptions from it propagate to the caller.
        /// </summary>
        public int QueryService(
            ref Guid guidService,
            ref Guid riid,
            out IntPtr ppvObject)
        {
            ppvObject = IntPtr.Zero;
            int hr = 0;

            try
            {
                // Forward to the services provider
                hr = mvsSP.QueryService(ref guidService, ref riid, out ppvObject);
            }
            catch (Exception)
            {
                throw;
            }
            return hr;
        }

        #endregion

        #region Properties

        public object Project
        {
            get { return mProject; }
            set { mProject = value; }
        }

        public uint ProjItemId
        {
            get { return mProjItemId; }
            set { mProjItemId = value; }
        }

        
        public object Projects
        {
            get { return mProjects; }
            set { mProjects = value; }
        }
        #endregion
    }

}
