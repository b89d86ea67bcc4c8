/*
 * Top-level entry: passes the command-line arguments to UpgradeManager.Upgrade and awaits it
 * before the process exits.
 */
using upgrade;

await new UpgradeManager().Upgrade(args);
