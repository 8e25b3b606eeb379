public enum GameState {
    Prepare,
    Idle,
    StartTouching,
    Touching,
    Flying,
    Dead,           // the arrow has arrived: the result is shown
    CameraMoveBack
}
