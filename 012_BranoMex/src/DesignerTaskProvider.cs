/*
 * Reports errors from loading a form designer surface as Visual Studio task list entries. The
 * constructor reaches the DesignSurface through the designer's services, removes other
 * task-provider services from its container, and hooks the surface's Loaded and Disposed events.
 * Each load replaces the task list with one task per load error. Disposal unhooks both handlers
 * and unregisters the provider. Register keeps each created provider in a static list until
 * ClearProviders.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using System.Collections;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using BranoMex.Prirara.VisualStudio.Properties;
using Microsoft.VisualStudio.Designer.Interfaces;
using App.Interop;

public class DesignerTaskProvider : TaskProviderBase
{
  /// <summary>
  /// Marker type and category shared by every task this provider adds.
  /// </summary>
  private const MARKERTYPE ErrorMarkerType = (MARKERTYPE)4;
  private const VSTASKCATEGORY ErrorTaskCategory = (VSTASKCATEGORY)10;

  protected override string GetProviderName() => "Prirara Form Designer Tasks";

  protected override Guid GetProviderGuid() => new Guid("{6838E0EE-C2F5-4384-AD79-74A2CD07B37A}");

  private DesignSurface fDesignSurface;
  private object fObject;

  public DesignerTaskProvider(object value)
  {
    this.fObject = value;
    // value must be an IServiceProvider that supplies an IDesignerHost, which in turn supplies the
    // DesignSurface; a missing link throws here.
    IDesignerHost v_1 = (IDesignerHost)((IServiceProvider)value).GetService(typeof(IDesignerHost));
    this.fDesignSurface = (DesignSurface)v_1.GetService(typeof(DesignSurface));
    IServiceContainer v_2 = (IServiceContainer)this.fDesignSurface.GetService(typeof(IServiceContainer));
    Type v_3 = typeof(TaskProviderBase);
    v_2.RemoveService(v_3);
    // Type.GetType returns null when that assembly cannot be loaded, so the second removal is
    // attempted only where the type exists.
    Type v_4 = Type.GetType("Microsoft.VisualStudio.Shell.TaskProvider, Microsoft.VisualStudio.Shell.9.0, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");
    if (v_4 != null)
    {
      v_2.RemoveService(v_4);
    }
    this.fDesignSurface.Loaded += new LoadedEventHandler(this.DesignSurface_Loaded);
    this.fDesignSurface.Disposed += new EventHandler(this.DesignSurface_Disposed);
  }

  private void DesignSurface_Disposed(object sender, EventArgs e)
  {
    this.fDesignSurface.Loaded -= new LoadedEventHandler(this.DesignSurface_Loaded);
    this.fDesignSurface.Disposed -= new EventHandler(this.DesignSurface_Disposed);
    this.Unregister();
  }

  private void DesignSurface_Loaded(object sender, LoadedEventArgs e)
  {
    // Tasks are cleared first, so each load shows only its own errors.
    this.TasksClear();
    ICollection errors = e.Errors;
    if (errors != null)
    {
      foreach (object error in errors)
      {
        CodeDomSerializerException serializerError = error as CodeDomSerializerException;
        if (serializerError != null && serializerError.LinePragma != null)
        {
          this.TaskAdd(new TaskItem(this, ErrorMarkerType, false, VSTASKPRIORITY.TP_NORMAL, serializerError.LinePragma.LineNumber, -1, serializerError.LinePragma.LineNumber, -1, serializerError.Message, false, serializerError.LinePragma.FileName, null, ErrorTaskCategory, 1, "prirara.codedom.error", "", true));
        }
        else if (error is Exception)
        {
          Exception exception = (Exception)error;
          this.TaskAdd(new TaskItem(this, ErrorMarkerType, false, VSTASKPRIORITY.TP_NORMAL, -1, -1, -1, -1, exception.Message, false, "", null, ErrorTaskCategory, 1, "prirara.codedom.error", "", true));
        }
        else
        {
          this.TaskAdd(new TaskItem(this, ErrorMarkerType, false, VSTASKPRIORITY.TP_NORMAL, -1, -1, -1, -1, string.Format(Resources.strUnknown_error_01, error.GetType(), error.ToString()), false, "", null, ErrorTaskCategory, 1, "prirara.codedom.error", "", true));
        }
      }
    }
    this.TasksRefresh();
  }

  /// <summary>
  /// These references keep providers and their event hooks alive; disposal does not remove an
  /// entry, only ClearProviders does.
  /// </summary>
  private static List<TaskProviderBase> fProviders = new List<TaskProviderBase>();

  public static void Register(IVSMDDesigner designer)
  {
    DesignerTaskProvider.fProviders.Add(new DesignerTaskProvider(designer));
  }
  public static void ClearProviders()
  {
    DesignerTaskProvider.fProviders.Clear();
  }

}
