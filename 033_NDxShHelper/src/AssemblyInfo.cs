using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

#region Информация о сборке
[assembly: AssemblyTitle("NDxShHelper")]
[assembly: AssemblyDescription("Вспомогательные сборки для Directx и Sh-библиотек")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyProduct("")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]
[assembly: AssemblyCompany("Example Software")]
[assembly: AssemblyCopyright("Copyright © Example Software, 1996-2004")]
#endregion

#region Информация о версии сборки
// Общие сведения о версии сборки состоят из следующих четырех значений:
//
// Основной номер версии
// Дополнительный номер
// Номер построения
// Редакция
//

[assembly: AssemblyVersion("7.0.30522.1")]
#endregion

#region Параметры ключа подписи сборки
[assembly: AssemblyDelaySign(false)]
[assembly: AssemblyKeyName("")]
[assembly: AssemblyKeyFile("")]
#endregion
// Этот проект не предназначен для отладки сборки среды .NET Compact Framework
#if !COMPACTFW
#region Основные атрибуты информации о .NET-сборке
[assembly: CLSCompliant(true)]
#endregion

#region Параметры COM
[assembly: ComVisible(false)]
#endregion
#endif
