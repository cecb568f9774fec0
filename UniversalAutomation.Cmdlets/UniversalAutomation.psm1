# The module: the cmdlets that lie beside this file, in the server's output folder.
Import-Module (Join-Path $PSScriptRoot 'UniversalAutomation.Cmdlets.dll')
Export-ModuleMember -Cmdlet *
