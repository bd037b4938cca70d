// The game's files use each other's classes across these namespaces without a using line.
// Not com.zenmetor.m3g or Support: they would make Texture2D and Group ambiguous.
global using DorreVan;
global using com.zenmetor.shared;
global using ContractKillers;
global using DLCFramework;
global using com.zenmetor.swerve;
global using com.zenmetor.games.cw;
global using Zenmetor.Plugins.AENativeTemplate.NGS;
global using Zenmetor.Plugins.AExternal.NGS;
global using Belvefen.GARRENOR.XNA;
global using Pumpkin;
global using luabridge;
global using PXNA;
global using com.zenmetor.ngs;
global using com.zenmetor.ContractKillers;
