public enum CrystalType {
	None,
	Blue,
	Pink,
	Red,
	White,
	Goal
}
