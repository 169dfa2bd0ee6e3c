namespace $rootnamespace$
{
  public partial class $safeitemname$
  {
    private void InitializeComponent()
    {
[%if Persistence == Xml%]
      this.PersistenceMapper = new Eco.Persistence.PersistenceMapperXml();
      ((Eco.Persistence.PersistenceMapperXml)this.PersistenceMapper).FileName = "$safeitemname$.xml";
[%endif%]
[%if Persistence == SqlServer%]
      this.PersistenceMapper = new Eco.Persistence.SqlServer.PersistenceMapperSqlServer();
[%endif%]
[%if Persistence == Oracle%]
      this.PersistenceMapper = new Eco.Persistence.Oracle.PersistenceMapperOracle();
[%endif%]
[%if ForcePMPEcoSpaceReference%]
      this.EcoSpaceTypeName = "$FullEcoSpaceTypeName$";
[%endif%]
    }
  }
}
