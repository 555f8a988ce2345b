namespace MelvoZa
{
    /// <summary>
    /// The lower-level managers that the managements share.
    /// </summary>
    public partial class EDoc2Managers
    {
        private readonly IEDoc2Instance instance;

        public EDoc2Managers(IEDoc2Instance instance)
        {
            this.instance = instance;
            EDoc2FileVerManager = new EDoc2FileVerManager(instance);
            SignedInUserManager = new SignedInUserManager(instance);
            PermCategoryManager = new PermCtrl.DocPerm.PermCategoryManager(instance);
            EDoc2InstanceConfigurationManager = new EDoc2InstanceConfigurationManager(instance);
            EDoc2FileEntityInfoManager = new EDoc2FileEntityInfoManager(instance);
            EDoc2TeamManager = new Team.EDoc2TeamManager(instance);
            EDoc2UserOperationCountManager = new EDoc2UserOperationCountManager(instance);
            EDoc2FolderOperationManager = new EDoc2FolderOperationManager(instance);

            EDoc2FileOperationCountManager = new Core.Managers.Report.EDoc2FileOperationCountManager(instance);
            EDoc2FolderManager = new EDoc2FolderManager(instance);
            EDoc2StringResourceManager = new EDoc2StringResourceManager(instance);
            ReportManagement = new Report.ReportManagement(instance);
            MwProcessStrategyManager = new MwProcessStrategyManager(instance);
            EDoc2FileManager = new EDoc2FileManager(instance);
            EDoc2DocViewManager = new EDoc2DocViewManager(instance);
            EDoc2FavoriteManager = new Favor.EDoc2FavoriteManager(instance);
        }

        public Report.ReportManagement ReportManagement { get; private set; }

        public EDoc2StringResourceManager EDoc2StringResourceManager { get; private set; }

        public EDoc2FileVerManager EDoc2FileVerManager { get; private set; }

        public SignedInUserManager SignedInUserManager { get; private set; }

        public PermCtrl.DocPerm.PermCategoryManager PermCategoryManager { get; private set; }

        public EDoc2InstanceConfigurationManager EDoc2InstanceConfigurationManager { get; private set; }

        public EDoc2FileEntityInfoManager EDoc2FileEntityInfoManager { get; private set; }

        public Team.EDoc2TeamManager EDoc2TeamManager { get; private set; }

        public EDoc2UserOperationCountManager EDoc2UserOperationCountManager { get; private set; }

        public EDoc2FolderOperationManager EDoc2FolderOperationManager { get; private set; }

        public Core.Managers.Report.EDoc2FileOperationCountManager EDoc2FileOperationCountManager { get; private set; }

        public EDoc2FolderManager EDoc2FolderManager { get; private set; }

        public MwProcessStrategyManager MwProcessStrategyManager { get; private set; }

        public EDoc2FileManager EDoc2FileManager { get; private set; }

        public EDoc2DocViewManager EDoc2DocViewManager { get; private set; }

        public Favor.EDoc2FavoriteManager EDoc2FavoriteManager { get; private set; }

        public Data.DataProviderManager DataProviderManager
        {
            get { return instance.DataProviderManager; }
        }
    }
}
