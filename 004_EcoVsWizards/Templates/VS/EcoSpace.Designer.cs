namespace $rootnamespace$
{
  public partial class $safeitemname$
  {
    private void InitializeComponent()
    {
[%if EcoSpacePersistence == PMSharer%]
      this.PersistenceMapper = new Eco.Persistence.PersistenceMapperSharer();
      ((Eco.Persistence.PersistenceMapperSharer)this.PersistenceMapper).MapperProviderTypeName = "$FullPMPTypeName$";
[%endif%]
[%if EcoSpacePersistence == PMClient%]
      this.PersistenceMapper = new Eco.Persistence.PersistenceMapperClient();
      ((Eco.Persistence.PersistenceMapperClient)this.PersistenceMapper).Url = "$ServerUrl$";
[%endif%]
    }
  }
}
