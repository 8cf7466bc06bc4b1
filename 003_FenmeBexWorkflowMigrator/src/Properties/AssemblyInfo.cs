using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("SfenmeBex Designer Workflow Migrator")]
[assembly: AssemblyCompany("PelriRia Ltd")]
[assembly: AssemblyProduct("SfenmeBex Designer Workflow Migrator")]
[assembly: ComVisible(false)]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
[assembly: InternalsVisibleTo("FenmeBex.WorkflowMigrator.Tests")]
