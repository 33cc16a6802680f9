[System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.EntityFrameworkCore.Design", "8.0.23")]
class Program
{
    static int Main(string[] args)
        => Microsoft.EntityFrameworkCore.Migrations.Design.MigrationsBundle.Execute("PELRAVEL.EL.EncryptedContentManagement.Persistence.PostgreSql.Data.EcmContext", System.Reflection.Assembly.Load(new System.Reflection.AssemblyName("PELRAVEL.EL.EncryptedContentManagement.Persistence.PostgreSql")), System.Reflection.Assembly.Load(new System.Reflection.AssemblyName("PELRAVEL.EL.EncryptedContentManagement.Persistence.PostgreSql")), args);
}
