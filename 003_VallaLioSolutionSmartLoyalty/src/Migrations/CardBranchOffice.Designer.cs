namespace VallaLio.Solution.SmartLoyalty.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.0.1-21010")]
    public sealed partial class CardBranchOffice : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(CardBranchOffice));
        
        string IMigrationMetadata.Id
        {
            get { return "201311282218049_CardBranchOffice"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
    }
}
