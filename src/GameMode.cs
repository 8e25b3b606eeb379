public enum GameMode {
    Vs,         // against the computer
    VsOnline,   // against another player through the PvP server
    Reward,     // balloons pay coins
    Gift        // balloons pay the gift's coins
}
